using UnityEngine;

namespace GoldDigger
{
	// On a water device: what a hose attached to it counts as connected to (PowerType's twin for cables).
	public class WaterType : MonoBehaviour
	{
		public RopeConnectable.RopeConnectedTo MyWaterType;
	}
}
