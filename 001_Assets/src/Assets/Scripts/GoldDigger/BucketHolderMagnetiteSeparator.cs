/*
 * Takes a bucket from the gravity gun and plays the bucket's animation into the separator while
 * the bucket and the connected logic object are held in place and all input is blocked.
 * AttachObject freezes physics and parents the bucket to the animation start. RunAnimation fills
 * out the bucket and waits for the animator to reach its "Ilde" state. OnAnimationEnd restores the
 * bucket's parent and layer and gives it back to the gravity gun. The kinematic flag of
 * ObjectConnectedLogic is saved on attach and put back at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

namespace GoldDigger
{
	public class BucketHolderMagnetiteSeparator : BucketHolder
	{
		public Bucket Bucket;
		public AnimationClip BucketAnimClip;
		public Transform BucketAnimStart;
		public string AnimationName;
		Transform _savedParent;
		float _timeCounter;
		bool _interpolatePosition;
		Vector3 _animOnStartPosition;
		Vector3 _animOnStartRotation;
		bool WasKinematic;
		
		public override void AttachObject (GameObject obj)
		{
			if (obj.GetComponent<Bucket>() != null)
			{
				Singleton<GravityGun>.Instance.DropObject(false);
				Bucket = obj.GetComponent<Bucket>();
				
				_timeCounter = 0;
				_interpolatePosition = true;
				
				_savedParent = Bucket.transform.parent;
				
				Bucket.transform.SetParent (BucketAnimStart);
				Bucket.GetComponent<Rigidbody>().isKinematic = true;
				Bucket.transform.position = BucketAnimStart.position;
				Bucket.transform.rotation = BucketAnimStart.rotation;
				Bucket.gameObject.layer = LayerMask.NameToLayer("Default");
				
				// Ends any earlier RunAnimation, so only one sequence drives the bucket and the
				// input block.
				StopAllCoroutines ();
				WasKinematic = ObjectConnectedLogic.GetComponent<Rigidbody>().isKinematic;
				ObjectConnectedLogic.GetComponent<Rigidbody>().isKinematic = true;
				
				ObjectInHolder = Bucket;
				
				// Input stays blocked until RunAnimation sees the "Ilde" state and unblocks it.
				InputManager.SetAllInputBlocked(true);
				
				ExecuteOnAttach ();
				
				StartCoroutine (RunAnimation ());
				
				PlayAttachSound ();				
			}
		}
		
		public void FixedUpdate ()
		{
		}
		
		public IEnumerator RunAnimation ()
		{
			Animator anim = Bucket.MyAnimator;
			
			if (anim == null)
				anim = Bucket.gameObject.AddComponent<Animator>();
			
			if (anim != null)
			{
				Bucket.FillOut (ObjectConnectedLogic);
				Bucket.GetComponent<Rigidbody>().isKinematic = true;
				// All child bodies, inactive ones included, are collected so each can be made
				// non-kinematic again after the animation.
				var rigid = new List<Rigidbody>(Bucket.GetComponentsInChildren<Rigidbody>(true));
				
				// The local pose of the child at index 4 is stored here and written back after the
				// animation, which undoes whatever the clip did to it.
				Vector3 pos = Bucket.transform.GetChild(4).localPosition;
				Quaternion rot = Bucket.transform.GetChild(4).localRotation;
				
				anim.enabled = true;
				
				anim.Play ("BucketIntoMagnetitSeparator", anim.GetLayerIndex("New Layer"));
				
				// Without this wait, the first check could still find the animator in "Ilde" and
				// end at once. After it, the state is polled every 0.1 s.
				yield return new WaitForSeconds(1);
				
				while (true)
				{
					yield return new WaitForSeconds(0.1f);
					
					if (anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("New Layer")).IsName ("Ilde"))
						break;
				}
				
				InputManager.SetAllInputBlocked(false);
				Bucket.GetComponent<Rigidbody>().isKinematic = false;
				foreach (var body in rigid)
				{
					body.isKinematic = false;
				}
				Bucket.transform.GetChild(4).localPosition = pos;
				Bucket.transform.GetChild(4).localRotation = rot;
				
				OnAnimationEnd();
			}

			yield return null;
		}
		
		public void OnAnimationEnd ()
		{
			if (_savedParent != null)
				Bucket.transform.SetParent (_savedParent);
			else
				Bucket.transform.SetParent (null);
			
			Bucket.gameObject.layer = LayerMask.NameToLayer("Pickable");
			
			ObjectConnectedLogic.GetComponent<Rigidbody>().isKinematic = WasKinematic;
			
			// The bucket goes back into the gravity gun instead of being left free.
			Singleton<GravityGun>.Instance.PickObject(Bucket.gameObject);
			Bucket = null;
			ObjectInHolder = null;
			
			PlayDetachSound ();
			
			ExecuteOnDetach ();
		}
	}
}
