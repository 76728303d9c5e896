/*
 * Tags its game object with a RopeConnectable.RopeConnectedTo value, stored in MyPowerType.
 */
using UnityEngine;


namespace GoldDigger
{
	public class PowerType : MonoBehaviour
	{
		public RopeConnectable.RopeConnectedTo MyPowerType;
	}
}
