/*
 * Simulates a car jack that is pumped up and lowered by a handle while it sits in a holder under a
 * vehicle. Attach snaps it to a matching holder and, half a second later, joins its lifting box to
 * the vehicle's rigidbody. Detach undoes that, but only while the jack is almost fully down.
 * LiftUp, LiftDown and their Stop methods only set flags, and FixedUpdate turns those flags into
 * handle strokes and lift motion. Serialize stores that state for saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
	public class CarJack : Holdable
	{
		public Transform UpBox;
		public Vector3 StartTransform;
		public Transform JackHandle;
		public Vector3 JackHandleStartRot;
		public Vector3 JackHandleEndRot;
		/// <summary>
		/// Lift height from 0 (down) to 1 (UpBox raised by JackHeight along its local forward
		/// axis).
		/// </summary>
		public float InterpolateProgress;
		/// <summary>
		/// Handle phase; one full stroke, out and back, spans 0.2 of this value.
		/// </summary>
		public float HandleProgress;
		public bool HandleOnLiftDown;
		float _interpolateSpeed = 0.5f;
		public bool MoveUp = true;
		bool _interpolating = false;
		bool _handleMoving = false;
		public float JackHeight = 0.415f;
		private ConfigurableJoint connectedJoint;
		Coroutine _creatingJoint;
		public FMODUnity.StudioEventEmitter PumpingSound;
		bool pumpingState;
		
		void Awake ()
		{
			StartTransform = UpBox.localPosition;
			GetComponent<Rigidbody>().centerOfMass = GetComponent<Rigidbody>().centerOfMass;
		}
		
		public override void Attach (GameObject obj)
		{
			// A jack raised to 0.1 or more can't be attached to a holder.
			if (!IsAttached () && obj.GetComponent<Holder>().Type == this.Type && InterpolateProgress < 0.1f)
			{
				Singleton<GravityGun>.Instance.DropObject(false);
				MyHolder = obj.GetComponent<Holder>();
				transform.position = obj.transform.position;
				transform.rotation = obj.transform.rotation;
				MyHolder.AttachObject (gameObject);
				UpBox.GetComponentInChildren<BoxCollider>().enabled = true;
				_creatingJoint = StartCoroutine (CreateJointDelayed());
			}
		}
		
		IEnumerator CreateJointDelayed ()
		{
			yield return new WaitForSeconds (0.5f);
			// The check after the wait skips the joint if the jack was detached meanwhile or a
			// joint already exists.
			if (MyHolder != null && connectedJoint == null)
			{
				// The joint needs a body of its own on UpBox. X movement and rotation about Y are
				// locked, while Y and Z movement and rotation about X and Z stay free.
				var rb = UpBox.gameObject.AddComponent<Rigidbody>();
				rb.isKinematic = true;
				connectedJoint = rb.gameObject.AddComponent<ConfigurableJoint> ();
				connectedJoint.angularXMotion = ConfigurableJointMotion.Free;
				connectedJoint.angularYMotion = ConfigurableJointMotion.Locked;
				connectedJoint.angularZMotion = ConfigurableJointMotion.Free;
				connectedJoint.xMotion = ConfigurableJointMotion.Locked;
				connectedJoint.yMotion = ConfigurableJointMotion.Free;
				connectedJoint.zMotion = ConfigurableJointMotion.Free;
				connectedJoint.connectedBody = MyHolder.GetComponentInParent<VehiclePhysics.VehicleBase>().GetComponent<Rigidbody>();
				connectedJoint.enableCollision = true;
				GetComponent<Rigidbody>().isKinematic = true;
			}
			
			_creatingJoint = null;
		}
		
		public override void Detach ()
		{
			if (MyHolder != null && InterpolateProgress < 0.1f)
			{
				base.Detach ();
				UpBox.GetComponentInChildren<BoxCollider>().enabled = false;
				if (_creatingJoint != null)
				{
					StopCoroutine (_creatingJoint);
					_creatingJoint = null;
				}
				if (connectedJoint != null)
				{
					var rb = connectedJoint.GetComponent<Rigidbody>();
					// The joint is removed immediately because Unity won't destroy a Rigidbody
					// while a joint on the same object still depends on it.
					DestroyImmediate (connectedJoint);
					Destroy (rb);
					GetComponent<Rigidbody>().isKinematic = false;
				}
			}
		}
		
		public override void Picked ()
		{
			base.Picked ();
			UpBox.GetComponentInChildren<BoxCollider>().enabled = false;
		}
		
		public override void Droped ()
		{
			base.Droped ();
			UpBox.GetComponentInChildren<BoxCollider>().enabled = true;
		}
		
		void FixedUpdate ()
		{
			// Lifting half of a stroke: lift and handle both advance. At 0.5 per second, the lift
			// gains 0.2 per half stroke (0.1 of HandleProgress, taking 0.4 s), so about five
			// strokes reach 1, where the lift is clamped and stops.
			if (_interpolating && _handleMoving && MoveUp)
			{
				InterpolateProgress += (_interpolateSpeed * Time.fixedDeltaTime);
				HandleProgress += (_interpolateSpeed * Time.fixedDeltaTime) * 0.5f;
				if (InterpolateProgress >= 1 && MoveUp == true)
				{
					_interpolating = false;
					_handleMoving = false;
					InterpolateProgress = 1;
				}
				
				UpBox.localPosition = Vector3.Lerp (StartTransform, StartTransform + Vector3.forward * JackHeight, InterpolateProgress);
				
				// PingPong of HandleProgress*10 over 1 swings the handle from its start rotation
				// to its end rotation and back once every 0.2 of HandleProgress.
				JackHandle.localRotation = Quaternion.Lerp (Quaternion.Euler (JackHandleStartRot), Quaternion.Euler (JackHandleEndRot), Mathf.PingPong (HandleProgress * 10f, 1f));
				
				// In the second half of a stroke the lift pauses, and the side-0 pump sound plays
				// once, guarded by pumpingState.
				if (HandleProgress % 0.2f >= 0.1f)
				{
					if (pumpingState && PumpingSound)
					{
						pumpingState = false;
						PumpingSound.SetParameter("side", 0);
						PumpingSound.Play ();
					}
					_interpolating = false;
				}
			}
			else if (_handleMoving && MoveUp)
			{
				// Return half of the stroke: only the handle moves until the phase wraps past 0.2
				// into the first half. There lifting resumes and the side-1 sound plays once.
				HandleProgress += (_interpolateSpeed * Time.fixedDeltaTime) * 0.5f;
				JackHandle.localRotation = Quaternion.Lerp (Quaternion.Euler (JackHandleStartRot), Quaternion.Euler (JackHandleEndRot), Mathf.PingPong (HandleProgress * 10f, 1f));
				if (HandleProgress % 0.2f <= 0.1f)
				{
					if (!pumpingState && PumpingSound)
					{
						pumpingState = true;
						PumpingSound.SetParameter("side", 1);
						PumpingSound.Play ();
					}
					_interpolating = true;
				}
			}
			else if (_handleMoving && MoveUp == false && HandleOnLiftDown == false)
			{
				// Lowering first brings the handle home. A phase p in the first half is mirrored
				// to 0.2 - p, which gives the same angle on the way back; for example, 0.06
				// becomes 0.14, both at 60% of the swing.
				if (HandleProgress % 0.2f < 0.1f)
				{
					HandleProgress %= 0.2f;
					HandleProgress = 0.2f - HandleProgress;
				}
				HandleProgress += (_interpolateSpeed * Time.fixedDeltaTime) * 0.5f;
				
				JackHandle.localRotation = Quaternion.Lerp (Quaternion.Euler (JackHandleStartRot), Quaternion.Euler (JackHandleEndRot), Mathf.PingPong (HandleProgress * 10f, 1f));
				
				// Once the phase wraps to 0.05 or below, the handle is near its start and control
				// passes to the HandleOnLiftDown branch.
				if (_handleMoving && MoveUp == false && HandleProgress % 0.2f <= 0.05f)
				{
					_handleMoving = false;
					HandleOnLiftDown = true;
				}
			}
			else if (HandleOnLiftDown)
			{
				// The lift sinks at 0.5 per second with the handle held at its start rotation,
				// taking 2 s from full height to 0.
				InterpolateProgress -= (_interpolateSpeed * Time.fixedDeltaTime);
				if (InterpolateProgress <= 0 && !MoveUp)
				{
					_interpolating = false;
					HandleOnLiftDown = false;
					InterpolateProgress = 0;
				}
				JackHandle.localRotation = Quaternion.Euler (JackHandleStartRot);
				UpBox.localPosition = Vector3.Lerp (StartTransform, StartTransform + Vector3.forward * JackHeight, InterpolateProgress);
			}
		}
		
		private void OnUpPartJackTriggerExit (Collider other)
		{
			// Calls the base Detach directly, so the progress limit and the collider and joint
			// handling of this class's Detach are not run.
			if (other.gameObject.name == "CarJackLiftFloorTrigger" && MyHolder != null)
			{
				base.Detach ();
			}
		}
		
		public void LiftUp ()
		{
			if (InterpolateProgress < 1f)
			{
				_handleMoving = true;
				MoveUp = true;
			}
		}
		
		public void StopLiftUp ()
		{
			_interpolating = false;
			_handleMoving = false;
			// && binds tighter than ||. The jack becomes Pickable when detached, or when attached
			// with lift below 0.3; otherwise it goes to the Default layer.
			gameObject.layer = InterpolateProgress < 0.3f && MyHolder != null || MyHolder == null ? LayerMask.NameToLayer ("Pickable") : LayerMask.NameToLayer ("Default");
		}
		
		public void LiftDown ()
		{
			if (InterpolateProgress > 0)
			{
				// Lowering an attached jack also needs the holder's wheel to be in place.
				if (!IsAttached () || MyHolder.GetComponent<CarJackHolder>().Wheel.IsInPlace)
				{
					_handleMoving = true;
					MoveUp = false;
				}
			}
		}
		
		public void StopLiftDown ()
		{
			_handleMoving = false;
			HandleOnLiftDown = false;
			_interpolating = false;
			gameObject.layer = InterpolateProgress < 0.3f && MyHolder != null || MyHolder == null ? LayerMask.NameToLayer ("Pickable") : LayerMask.NameToLayer ("Default");
		}
		
		public override List<XmlKey> Serialize ()
		{
			// Lift and handle state, including UpBox's local position and the handle's rotation,
			// is added after the base keys.
			var list = base.Serialize ();
			
			list.Add (new SaveSystem.XmlKey ("MoveUp", MoveUp));
			list.Add (new SaveSystem.XmlKey ("InterpolateProgress", InterpolateProgress));
			list.Add (new SaveSystem.XmlKey ("HandleProgress", HandleProgress));
			list.Add (new SaveSystem.XmlKey ("HandleOnLiftDown", HandleOnLiftDown));
			list.Add (new SaveSystem.XmlKey ("_interpolating", _interpolating));
			list.Add (new SaveSystem.XmlKey ("_handleMoving", _handleMoving));
			list.Add (new SaveSystem.XmlKey ("UpBox.localPosition", UpBox.localPosition));
			list.Add (new SaveSystem.XmlKey ("JackHandle.localRotation", JackHandle.localRotation));
			
			return list;
		}
	}
}
