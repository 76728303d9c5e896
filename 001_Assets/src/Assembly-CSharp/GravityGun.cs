/*
 * Lets the player look at, pick up, carry, drop and use world objects from the main camera. Each
 * Update raycasts from the camera to choose the targeted object, sets its outline and prompt, and
 * turns presses of the action key into a pick, a drop, an attach to a holder, or the start or stop
 * of a UseAction. While an object is held, FixedUpdate drives its Rigidbody toward a point in
 * front of the camera and passes the opposite force to the walker as a reaction. The fields
 * _PickedObject, PickedRigidbody and _PickedObjectOutlineData are set together by
 * PickOutlinedObject and remain set until DropObject clears _PickedObject.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class GravityGun : Singleton<GravityGun>, SaveSystem.ISerializableComponent
{
	public AudioClip PickClip;

	public AudioClip DropClip;

	private AudioSource MySource;

	public float MaxPickDistance = 2.0f;
	public int InteractiveLayers;
	public int PickableLayer;
	public int UsableLayer;
	public int UsableLayerMask;
	public float ForcePickMassComponent = 50.0f;
	public float MaxPickForce = 1000.0f;
	public float ForceForPosition = 3000.0f;
	public float PickedObjectDrag = 0.4f;
	public float PickedObjectRotationTweenSpeed = 100.0f;
	public float PickedObjectMass = 0.5f;
	public float HeavyPickedObjectMass = 1f;
	/// <summary>
	/// Raycast result written each Update; ObjectHit and ObjectHitOutlineData cache the object it
	/// pointed at, so outline and prompt work runs only when the target changes.
	/// </summary>
	private RaycastHit Hit;
	public GameObject ObjectHit;
	private OutlineData ObjectHitOutlineData;
	/// <summary>
	/// Player position when StartUsingObject ran; Update stops the use once the player moves more
	/// than 0.5 units from it.
	/// </summary>
	private Vector3 PlayerPositionAfterObjectUse;
	private string _actionKey = "Action";
	private UseAction UsedObjectAction;
	private GameObject _PickedObject;
	public GameObject PickedObject
	{
		get
		{
			return _PickedObject;
		}
	}
	private OutlineData _PickedObjectOutlineData;
	private Rigidbody PickedRigidbody;
	/// <summary>
	/// Drag and mass (_oldMass) saved on pick and put back by DropObject, and written by Serialize.
	/// </summary>
	private float PickedObjectDragToRestore;
	private const float PickedObjectDropVelocityMult = 1.5f;
	public float MaxDepenetrationVelocity = 1f;
	public float VelParam = 20f;
	public float ForceDebug;
	private float _oldMass;
	public bool ThrowObject;
	private Rigidbody _playerBody;
	private GoldDigger.ToolUseComponent ObjectHitToolsComponent;
	internal bool DontPick;
	public override void Awake()
	{
		base.Awake();
		PickableLayer = LayerMask.NameToLayer("Pickable");
		UsableLayer = LayerMask.NameToLayer("Usable");
		UsableLayerMask = LayerMask.GetMask("Usable");
		InteractiveLayers = LayerMask.GetMask("Pickable", "Usable");
		// Layer indices are kept for comparisons with GameObject.layer, and bit masks for
		// Physics.Raycast; the two kinds are not interchangeable.
		_playerBody = Singleton<Player>.Instance.GetComponent<Rigidbody>();
	}
	/// <summary>
	/// Clears the walker's reaction force every physics step so that it is non-zero only while an
	/// object is carried.
	/// </summary>
	private void FixedUpdate()
	{
		Singleton<RigidbodyFPSWalker>.Instance.ReactionForce = Vector3.zero;
		if (_PickedObject != null)
		{
			Transform transf = Camera.main.transform;
			Transform transfobj = _PickedObject.transform;
			OutlineData outlinedataobj = _PickedObjectOutlineData;
			Vector3 forwardObj = transf.forward;
			// Clamping the pitch keeps the carry point from going straight overhead or underfoot;
			// looking straight up still gives y = 0.5 before the vector is normalized.
			forwardObj.y = Mathf.Clamp(forwardObj.y, -0.2f, 0.5f);
			forwardObj.Normalize();
			Vector3 posToGo = transf.position + ((forwardObj * outlinedataobj.PickOffsetZ) + (Vector3.up * outlinedataobj.PickOffsetY) + (transf.right * outlinedataobj.PickOffsetX));
			// Drops the object when it falls behind the carry point, for example when it is stuck
			// on geometry; with MaxPickDistance 2 that means a gap larger than 2.2 units.
			if ((posToGo - transfobj.position).magnitude > MaxPickDistance * 1.1f)
			{
				DropObject(false);
				return;
			}
			// The clamped force only feeds the walker's reaction; the object itself is moved by
			// setting its velocity. With fixedDeltaTime 0.02, ForceForPosition is 50 / 0.02 =
			// 2500, so a 0.1 gap gives a force of 250 and a velocity of 0.1 * 20 = 2.
			Vector3 force = (posToGo - transfobj.position) * ForceForPosition ;
			force = Vector3.ClampMagnitude(force, MaxPickForce);
			PickedRigidbody.velocity = (posToGo - transfobj.position) * VelParam;
			Singleton<RigidbodyFPSWalker>.Instance.ReactionForce = -force;
			Singleton<RigidbodyFPSWalker>.Instance.ReactionPoint = posToGo;
			ForceDebug = force.magnitude;
			if (outlinedataobj.Rotatable)
			{
				Quaternion rotTargetObj = transf.rotation;
				// Three cases: a fixed rotation offset relative to the camera, a yaw-only camera
				// rotation plus that offset, or, with no offset, facing back toward the camera
				// blended toward its right by RotationFactor.
				if (outlinedataobj.Rotation != Vector3.zero && !outlinedataobj.LockXZRotation)
				{
					rotTargetObj *= Quaternion.Euler(outlinedataobj.Rotation);
				}
				else if (outlinedataobj.LockXZRotation)
				{
					rotTargetObj = Quaternion.Euler(0, rotTargetObj.eulerAngles.y, 0);
					rotTargetObj *= Quaternion.Euler(outlinedataobj.Rotation);
				}
				else
				{
					rotTargetObj.SetLookRotation(-transf.forward * (1.0f - outlinedataobj.RotationFactor) + -transf.right * outlinedataobj.RotationFactor, transf.up);
				}
				// Quaternion.Lerp clamps t to 1, so with the defaults (100 * 0.02 = 2) the object
				// snaps to the target rotation every step.
				transfobj.rotation = Quaternion.Lerp(transfobj.rotation, rotTargetObj, PickedObjectRotationTweenSpeed * Time.fixedDeltaTime);
			}
		}
	}
	private void Update()
	{
		// While the player object is inactive, every interaction is released: outline cleared,
		// held object dropped, use stopped.
		if (!Singleton<Player>.Instance.gameObject.activeSelf)
		{
			if (ObjectHit != null)
			{
				Singleton<Utils>.Instance.SetOutline(false, ObjectHitOutlineData);
				ObjectHitOutlineData = null;
				ObjectHit = null;
			}
			if (_PickedObject != null)
			{
				DropObject(false);
			}
			if (UsedObjectAction != null)
			{
				StopUsingObject();
			}
		}
		else
		{
			// The raycast is skipped during a use, so ObjectHit stays on the used object until
			// StopUsingObject runs.
			if (UsedObjectAction == null)
            {
                // While the tool gun holds something, only Usable objects can be targeted.
                int LM =(Singleton<GoldDigger.ToolGun>.Instance.PickedObject==null)?InteractiveLayers :UsableLayerMask;
                if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out Hit, MaxPickDistance, LM))
				{
					if (Hit.collider.transform.gameObject != ObjectHit)
					{
						// Outline, prompt text and action key are rebuilt only when the ray
						// reaches a different object. A UseAction overrides the pickup label and
						// the key, and a tool component that is not unscrewed with the shovel
						// switches the key to ToolAction1.
						Singleton<Utils>.Instance.SetOutline(false);
						string additionalActionText = string.Empty;
						_actionKey = "Action";
						LocalizationKey labelKey = null;
						ObjectHit = Hit.collider.transform.gameObject;
						if (ObjectHit.layer == PickableLayer)
						{
							labelKey = (LocalizationKey)"ACTION_PICKUP";
						}
						UseAction uae = ObjectHit.GetComponent<UseAction>();
						if (uae != null)
						{
							labelKey = uae.GetPromptText();
							if (!string.IsNullOrEmpty(uae.UseFunctionName2))
							{
								additionalActionText = "ACTION_" + uae.UseFunctionName2.ToUpper();
							}
							_actionKey = uae.ActionKey;
						}
						OutlineData newOutlineData = ObjectHit.GetComponent<OutlineData>();
						if (ObjectHitOutlineData != newOutlineData)
						{
							Singleton<Utils>.Instance.SetOutline(false, ObjectHitOutlineData);
						}
						ObjectHitOutlineData = newOutlineData;
						
						ObjectHitToolsComponent = ObjectHit.GetComponent<GoldDigger.ToolUseComponent>();
						if (ObjectHitToolsComponent && ObjectHitToolsComponent.ToolTypeToUnscrew != PlayerTool.EPlayerToolType.SHOVEL)
							_actionKey = "ToolAction1";
						
						// While carrying, only a holder that accepts the carried object is
						// outlined, with a Use prompt; other targets get no new outline.
						if (_PickedObject != null && CheckHolder(ObjectHit))
						{
							labelKey = (LocalizationKey)"ACTION_USE";
							Singleton<Utils>.Instance.SetOutline(true, ObjectHitOutlineData, labelKey, _actionKey);
						}
						else if (_PickedObject == null)
						{
							if (Singleton<GoldDigger.ToolGun>.Instance.PickedObject==null || ObjectHitToolsComponent != null)
							{
								// Holders are never outlined while the hands are empty; objects
								// without OutlineData are outlined through the GameObject
								// overload.
								if (ObjectHitOutlineData == null && ObjectHit.GetComponent<GoldDigger.Holder>() == null)
								{
									Singleton<Utils>.Instance.SetOutline(true, ObjectHit, labelKey, _actionKey);
								}
								else if (ObjectHit.GetComponent<GoldDigger.Holder>() == null)
								{
									Singleton<Utils>.Instance.SetOutline(true, ObjectHitOutlineData, labelKey, _actionKey);
								}
								if (!string.IsNullOrEmpty(additionalActionText))
								{
									Singleton<HUD>.Instance.SetPrompt2(true, "ToolAction2", (LocalizationKey)additionalActionText);
								}
								else
								{
									Singleton<HUD>.Instance.SetPrompt2(false, string.Empty);
								}
							}
						}
					}
					Singleton<Utils>.Instance.DrawOutline();
				}
				else if (ObjectHit != null)
				{
					_actionKey = "Action";
					Singleton<Utils>.Instance.SetOutline(false, ObjectHitOutlineData);
					ObjectHit = null;
					ObjectHitOutlineData = null;
				}
			}
			// Press order matters: with empty hands, pick a Pickable or use a Usable; with
			// something held, attach it to the targeted holder or drop it with a collision sound
			// component. Release stops a use. Only when neither happens is the second action
			// checked.
			if (InputManager.GetButtonDown(_actionKey))
			{
				if (_PickedObject == null && ObjectHit != null )
				{
					if (Singleton<GoldDigger.ToolGun>.Instance.PickedObject==null || ObjectHitToolsComponent!=null)
					{
						if (ObjectHit.layer == PickableLayer)
						{
							Singleton<Player>.Instance.GrabItemSound.Play();
							PickOutlinedObject();
						}
						else if (ObjectHit.layer == UsableLayer)
						{
							StartUsingObject();
						}
					}
				}
				else
				{
					if (_PickedObject != null && ObjectHit != null)
					{
						// Attaching hands the carried object to the holder without calling
						// DropObject here, so the holder is expected to end the carry.
						if (Singleton<GravityGun>.Instance.PickedObject!=null && ObjectHit.GetComponent<GoldDigger.Holder>() != null)
						{
							ObjectHit.GetComponent<GoldDigger.Holder>().AttachObject(Singleton<GravityGun>.Instance.PickedObject);
						}
						else
						{
							_PickedObject.AddComponent<GoldDigger.PlaySoundOnCollisionAndDestroy>();
							DropObject(false);
						}
					}
					else if (_PickedObject != null )
					{
						_PickedObject.AddComponent<GoldDigger.PlaySoundOnCollisionAndDestroy>();
						DropObject(false);
					}
				}
			}
			else if (InputManager.GetButtonUp(_actionKey))
			{
				if (UsedObjectAction != null)
				{
					StopUsingObject();
				}
			}
			else
			{
				SecondaryAction();
			}
			if (UsedObjectAction != null && Vector3.Distance(PlayerPositionAfterObjectUse, Singleton<RigidbodyFPSWalker>.Instance.GetPosition()) > 0.5f)
			{
				StopUsingObject();
			}
		}
	}
	/// <summary>
	/// ToolAction2 starts and stops the UseAction's second behaviour on Usable targets, mirroring
	/// the primary key path.
	/// </summary>
	private void SecondaryAction()
	{
		if (InputManager.GetButtonDown("ToolAction2"))
		{
			if (_PickedObject == null && ObjectHit != null && ObjectHit.layer == UsableLayer)
			{
				StartUsingObject(1);
			}
		}
		else if (InputManager.GetButtonUp("ToolAction2"))
		{
			if (UsedObjectAction != null)
			{
				StopUsingObject(1);
			}
		}
	}

	/// <summary>
	/// A carried Holdable fits a Holder only when their Type values match; an ExclusiveConnection
	/// holder also requires that this exact Holdable is its PutOnlyThere.
	/// </summary>
	private bool CheckHolder(GameObject ObjectHit)
	{
		GoldDigger.Holder holder = ObjectHit.GetComponent<GoldDigger.Holder>();
		GoldDigger.Holdable holdable = _PickedObject.GetComponent<GoldDigger.Holdable>();
		if (holder != null && holdable != null && holder.Type == holdable.Type)
		{
			if (holder.Type == GoldDigger.Holder.HolderType.ExclusiveConnection)
			{
				return holder.PutOnlyThere == holdable;
			}
			return true;
		}
		return false;
	}

    private bool CheckTag(GameObject hitObject)
    {
        if (hitObject.tag == "Drill")
            return Singleton<Player>.instance.CurrentToolType == PlayerTool.EPlayerToolType.DRILL;
        else
            return true;
    }

    public bool IsObjectPicked(GameObject gameObject)
	{
		return _PickedObject == gameObject;
	}

	/// <summary>
	/// Entry point for other code and for save restore; it makes the object the target and picks
	/// it, unless DontPick is set.
	/// </summary>
	public void PickObject(GameObject ToPick)
	{
		if (DontPick)
			return;
		
		ObjectHit = ToPick;
		ObjectHitOutlineData = ObjectHit.GetComponent<OutlineData>();
		PickOutlinedObject();
	}

	private void PickOutlinedObject()
	{
		// The tool is hidden before any of the checks, so it is hidden even when the pick is
		// refused.
		Singleton<Player>.Instance.HideTool();
		if (_PickedObject != null)
		{
			Debug.LogWarning("Trying to pick outlined object while other object is currently picked");
			return;
		}
		if (ObjectHit == null)
		{
			Debug.LogWarning("Trying to pick a null object");
			return;
		}
		// Objects without a Rigidbody cannot be carried, because FixedUpdate moves them through
		// their velocity.
		if (ObjectHit.GetComponent<Rigidbody>() == null)
		{
			return;
		}
		_PickedObject = ObjectHit;
		_PickedObjectOutlineData = _PickedObject.GetComponent<OutlineData>();
		if (_PickedObjectOutlineData == null)
		{
			// OutlineData is added when missing because FixedUpdate reads its carry offsets and
			// rotation settings.
			_PickedObjectOutlineData = _PickedObject.AddComponent<OutlineData>();
		}
		PickedRigidbody = _PickedObject.GetComponent<Rigidbody>();
		PickedRigidbody.useGravity = false;
		PickedRigidbody.isKinematic = false;
		PickedObjectDragToRestore = PickedRigidbody.drag;
		PickedRigidbody.drag = PickedObjectDrag;
		PickedRigidbody.maxDepenetrationVelocity = MaxDepenetrationVelocity; // to reduce the vibration that occurs sometimes…
		// Moving the object to this layer takes it out of InteractiveLayers, so the camera ray
		// passes through what is being carried.
		_PickedObject.layer = LayerMask.NameToLayer("PickedObject");
		_oldMass = PickedRigidbody.mass;

		// Recomputed on each pick so the position force scales with the physics step; the object's
		// mass is replaced by a light or heavy carry mass.
		ForceForPosition = ForcePickMassComponent / Time.fixedDeltaTime;
		PickedRigidbody.mass = _PickedObjectOutlineData.IsHeavy ? HeavyPickedObjectMass : PickedObjectMass;
		Singleton<Utils>.Instance.SetOutline(false);
		FuelDispenser fuelDispenserComponent = _PickedObject.GetComponent<FuelDispenser>();
		if (fuelDispenserComponent != null && fuelDispenserComponent.IsAttached())
		{
			fuelDispenserComponent.Detach();
		}
		GoldDigger.Holdable holdable = _PickedObject.GetComponent<GoldDigger.Holdable>();
		// Picking an object that sits in a holder detaches it; otherwise the Holdable is only told
		// that it was picked.
		if (holdable != null && holdable.IsAttached())
		{
			_PickedObject.GetComponent<GoldDigger.Holdable>().Detach();
		}
		else if (holdable != null)
		{
			_PickedObject.GetComponent<GoldDigger.Holdable>().Picked();
		}
		_PickedObject.SendMessage("OnPicked", SendMessageOptions.DontRequireReceiver);
		Singleton<MissionManager>.instance.OnGameplayEvent(GameplayEvent.ObjectPicked, base.gameObject, _PickedObject, new object[0]);
	}

	/// <summary>
	/// Normal drop restores gravity, drag, mass and the Pickable layer, and freezes rotation for
	/// half a second. The kinematic drop only sets isKinematic; gravity, drag, mass and layer keep
	/// their carried values.
	/// </summary>
	public void DropObject(bool setToKinematic = false)
	{
		if (_PickedObject == null)
		{
			return;
		}
		if (!setToKinematic)
		{
			PickedRigidbody.useGravity = true;
			// Velocity is kept while the walker's position changed, so an object released on the
			// move carries its momentum; otherwise it falls from rest.
			if (!Singleton<RigidbodyFPSWalker>.Instance.PositionChanged)
			{
				PickedRigidbody.velocity = Vector3.zero;
				PickedRigidbody.angularVelocity = Vector3.zero;
			}
			PickedRigidbody.isKinematic = false;
			PickedRigidbody.drag = PickedObjectDragToRestore;
			_PickedObject.layer = LayerMask.NameToLayer("Pickable");
			PickedRigidbody.mass = _oldMass;
			PickedRigidbody.freezeRotation = true;
			StartCoroutine(UnfreezRot(PickedRigidbody));
		}
		else
		{
			PickedRigidbody.isKinematic = true;
		}
		if (_PickedObject.GetComponent<GoldDigger.Holdable>())
		{
			_PickedObject.GetComponent<GoldDigger.Holdable>().Droped();
		}
		_PickedObject = null;
	}
	
	IEnumerator UnfreezRot(Rigidbody pickedRigidbody)
	{
		yield return new WaitForSeconds(0.5f);
		// The body may have been destroyed during the wait; Unity's null check on a destroyed
		// object catches that.
		if (pickedRigidbody)
		{
			pickedRigidbody.freezeRotation = false;
		}
	}

	/// <summary>
	/// Does nothing when the target has no UseAction. ActionID 0 starts the primary use and any
	/// other value starts the second one.
	/// </summary>
	public void StartUsingObject(int ActionID = 0)
	{
		UsedObjectAction = ObjectHit.GetComponent<UseAction>();
		if (UsedObjectAction == null)
		{
			return;
		}
		if (ActionID == 0)
		{
			UsedObjectAction.StartUsing();
		}
		else
		{
			UsedObjectAction.StartUsingSecond();
		}
		PlayerPositionAfterObjectUse = Singleton<RigidbodyFPSWalker>.Instance.GetPosition();
	}

	/// <summary>
	/// Stops with the behaviour chosen by ActionID and always clears UsedObjectAction, so a later
	/// stop call does nothing.
	/// </summary>
	public void StopUsingObject(int ActionID = 0)
	{
		if (UsedObjectAction == null)
		{
			return;
		}
		if (ActionID == 0)
		{
			UsedObjectAction.StopUsing();
		}
		else
		{
			UsedObjectAction.StopUsingSecond();
		}
		UsedObjectAction = null;
	}

	/// <summary>
	/// The carried object is written only while one is held; the restore values for mass and drag
	/// are always written.
	/// </summary>
	public List<SaveSystem.XmlKey> Serialize()
	{
		List<SaveSystem.XmlKey> nodes = new List<SaveSystem.XmlKey>();
		if (PickedObject != null)
		{
			nodes.Add(new SaveSystem.XmlKey("PickedObject", PickedObject));
		}
		nodes.Add(new SaveSystem.XmlKey("_oldMass", _oldMass));
		nodes.Add(new SaveSystem.XmlKey("PickedObjectDragToRestore", PickedObjectDragToRestore));
		return nodes;
	}

	private GameObject _PickedObjectDes;
	/// <summary>
	/// Restores a carry by picking again, so the DontPick check and the full pick setup both apply.
	/// </summary>
	public void AfterDeserialize()
	{
		if (_PickedObjectDes)
		{
			PickObject(_PickedObjectDes);
		}
	}

}
