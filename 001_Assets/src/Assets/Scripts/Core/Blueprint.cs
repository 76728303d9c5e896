using UnityEngine;

namespace GoldDigger
{
    // On a blueprint prefab sold in the laptop shop. Owning it (Player.Blueprints) lets the work
    // table repair parts of the SupportedTypes and shows the table parts of MyType.
    public class Blueprint : MonoBehaviour
    {
        // Families of repairable parts (the values are set in scene data).
        public enum BlueprintType
        {
            None,
            Cogs,
            Wheels,
            Chains,
            Springs,
            Filters,
            WaterJets
        }

        public BlueprintType MyType;
        public Holder.HolderType[] SupportedTypes;
    }
}
