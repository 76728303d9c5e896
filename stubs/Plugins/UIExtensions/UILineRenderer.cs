// Stand-in for Unity UI Extensions' UILineRenderer: keeps its points, draws nothing.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points = new Vector2[0];
        public float LineThickness = 2f;

        // Rebuilds the line from Points; with no drawing there is nothing to rebuild.
        public void Refresh() { }
    }
}
