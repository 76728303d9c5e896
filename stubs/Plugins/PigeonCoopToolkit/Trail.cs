// Stand-in for Pigeon Coop Toolkit's Better Trails: the trail keeps whether it emits, nothing is drawn.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class Trail : MonoBehaviour
    {
        public bool Emit = true;
    }
}
