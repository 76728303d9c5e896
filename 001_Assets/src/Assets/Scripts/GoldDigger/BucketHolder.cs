using UnityEngine;

namespace GoldDigger
{
	// A holder for a bucket on a device (separator, hog pan): ObjectConnectedLogic is the device body that
	// is frozen while the bucket is emptied into it.
	public class BucketHolder : BlockHolder
	{
		public GameObject ObjectConnectedLogic;
	}
}
