using UnityEngine;

namespace GoldDigger
{
	// One car of a Train: its place on the railway and its start delay.
	public class Carriage : MonoBehaviour
	{
		public float Length = 5f;
		public float Delay;
		public float CurrentDelay;
		public float Progress;
		public int currentPoint;
		public bool Stoped;
		public bool OnStation;
		public Quaternion RoatationAtPoint;
	}
}
