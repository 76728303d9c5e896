using UnityEngine;

namespace GoldDigger
{
	// Holds the player's active hand tool in front of the camera (GravityGun holds picked objects).
	// The offsets come from the tool's OutlineData when it has one.
	public class ToolGun : Singleton<ToolGun>
	{
		public GameObject PickedObject;
		public Vector3 DefaultOffset = new Vector3(0.25f, -0.25f, 0.5f);

		private OutlineData _pickedOutlineData;

		public void PickObject(GameObject toPick)
		{
			if (PickedObject != null && PickedObject != toPick)
			{
				DropObject(true);
			}
			PickedObject = toPick;
			_pickedOutlineData = toPick.GetComponent<OutlineData>();
			Rigidbody body = toPick.GetComponent<Rigidbody>();
			if (body != null)
			{
				body.isKinematic = true;
			}
			FollowCamera();
		}

		public void DropObject(bool setToKinematic)
		{
			if (PickedObject == null)
			{
				return;
			}
			Rigidbody body = PickedObject.GetComponent<Rigidbody>();
			if (body != null)
			{
				body.isKinematic = setToKinematic;
			}
			PickedObject = null;
			_pickedOutlineData = null;
		}

		private void LateUpdate()
		{
			FollowCamera();
		}

		private void FollowCamera()
		{
			Camera cam = Camera.main;
			if (PickedObject == null || cam == null || PickedObject.transform.parent != null)
			{
				return;
			}
			Transform camTransform = cam.transform;
			Vector3 offset = (_pickedOutlineData != null) ? new Vector3(_pickedOutlineData.PickOffsetX, _pickedOutlineData.PickOffsetY, _pickedOutlineData.PickOffsetZ) : DefaultOffset;
			PickedObject.transform.position = camTransform.position + camTransform.right * offset.x + camTransform.up * offset.y + camTransform.forward * offset.z;
			PickedObject.transform.rotation = camTransform.rotation * Quaternion.Euler((_pickedOutlineData != null) ? _pickedOutlineData.Rotation : Vector3.zero);
		}
	}
}
