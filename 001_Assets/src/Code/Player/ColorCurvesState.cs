// The colour-grading target of Utils.FadeScreenToState (1 = unchanged).
public class ColorCurvesState
{
	public float Saturation;
	public float Red;
	public float Green;
	public float Blue;

	public ColorCurvesState(float saturation, float red, float green, float blue)
	{
		Saturation = saturation;
		Red = red;
		Green = green;
		Blue = blue;
	}
}
