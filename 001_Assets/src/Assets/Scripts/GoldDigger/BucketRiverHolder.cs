/*
 * Makes a river surface a holder that fills a carried bucket or gold pan with water. Every frame,
 * Update turns its colliders on, on the Usable layer, only while the gravity gun holds one of
 * those two, and sets the holder type to match. Otherwise it clears the outline and turns the
 * colliders off.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
	public class BucketRiverHolder : Holder
	{
		public Renderer River;
		public List<Collider> MyColliders = new List<Collider>();
		public override void Awake ()
		{
			if (River == null)
				River = GetComponent<Renderer>();
			base.Awake ();
			// Colliders, including any on this object, are gathered once here so Update can toggle
			// them later.
			MyColliders.AddRange (GetComponentsInChildren<Collider>());
			GetComponent<OutlineData>().OnOutlineChange += OnOutlineChange;
		}
		
		public override void AttachObject (GameObject obj)
		{
			// Anything that is not a bucket is treated as a panning system.
			if (obj.GetComponent<Bucket>())
				obj.GetComponent<Bucket>().PlayFillInWaterAnim ();
			else
				obj.GetComponent<PanningSystem> ().FillWithWater ();
		}
		
		public void OnOutlineChange (bool c)
		{
			// Sets the shader's outline strength to 1 while outlined and to 0 otherwise.
			River.material.SetFloat ("_OutlinePower", c?1f:0f);
		}
		
		public void Update ()
		{
			if (Singleton<GravityGun>.Instance.PickedObject && (Singleton<GravityGun>.Instance.PickedObject.GetComponent<Bucket>() || Singleton<GravityGun>.Instance.PickedObject.GetComponent<PanningSystem>()))
			{
				if (Singleton<GravityGun>.Instance.PickedObject.GetComponent<Bucket>())
					Type = HolderType.Bucket;
				else if (Singleton<GravityGun>.Instance.PickedObject.GetComponent<PanningSystem>())
					Type = HolderType.BigGoldPan;
				
				foreach (var col in MyColliders)
				{
					if (col != null)
					{
						col.enabled = true;
						col.gameObject.layer = LayerMask.NameToLayer ("Usable");
					}
				}
			}
			else
			{
				foreach (var col in MyColliders)
				{
					GetComponent<OutlineData>().ClearOutline ();
					if (col != null)
					{
						col.enabled = false;
						col.gameObject.layer = LayerMask.NameToLayer ("Default");
					}
				}
			}
		}
	}
}
