/*
 * Controls a cover held on by screws. Each screw reports through OnFinishUnscrew and
 * OnFinishScrew, and the first unscrew puts the parent machine into repair mode. Once every screw
 * is out, the cover becomes usable and can be taken off. Taking it off unlocks each CheckAndRepair
 * in ObjectsUnder, putting it back locks them again, and screwing every screw back in ends repair
 * mode. AddMe and RemoveMe keep ObjectsUnder and the machine's Repair registry in step.
 */
using System.Collections.Generic;
using GoldDigger;
using SaveSystem;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CoverComponent : MonoBehaviour, IPutBack, IRepairParent, ISerializableComponent
{
	public ToolUseComponent[] MyScrews;
	public float CoverDetachSpeed = 0.1f;
	public float CoverDetachTime = 1f;
	public Vector3 CoverRemoveDirection = Vector3.left;
	public List<CheckAndRepair> ObjectsUnder;
	private Vector3 _startPos;
	private Renderer _myrenderer;
	private float _time;
	private RepairHoldable _myHoldable;
	public ObjectsGroupToRepair _myObjectsGroupToRepair;
	
	private MachineController _myMachineControler;
	private bool RepairingMode;
	public float AngularSpeed = 720f;
	public float Speed = 0.02f;
	public float MaxRotate = 1500f;
	public Vector3 RotateVector = Vector3.right;
	private MachineController _myMachine;
	private Collider _myCollider;

	private void Awake()
	{
		_myMachineControler = GetComponentInParent<MachineController>();
		_startPos = transform.localPosition;
		_myrenderer = GetComponent<Renderer>();
		_myHoldable = GetComponent<RepairHoldable>();
		if (_myObjectsGroupToRepair == null)
		{
			_myObjectsGroupToRepair = GetComponentInParent<ObjectsGroupToRepair>();
		}
		_myMachine = GetComponentInParent<MachineController>();
		_myCollider = GetComponent<Collider>();
	}

	/// <summary>
	/// Turns every descendant without a ScrewComponent into a screw configured from this cover's
	/// rotation values. Each descendant needs a UseAction and a BoxCollider, and that collider
	/// starts as a disabled trigger. MyScrews is then rebuilt from every ScrewComponent below,
	/// including ones that already existed.
	/// </summary>
	public void CreateDefaultScrews()
	{
		Transform[] allTransforms = transform.GetComponentsInChildren<Transform>();
		foreach (Transform others in allTransforms)
		{
			if (others == transform)
			{
				continue;
			}
			if (others.GetComponent<ScrewComponent>()!=null)
			{
				continue;
			}
			ScrewComponent tt = others.gameObject.AddComponent<ScrewComponent>();
			tt.AngularSpeed = AngularSpeed;
			tt.Speed = Speed;
			tt.MaxRotate = MaxRotate;
			tt.RotateVector = RotateVector;
			UseAction action = others.GetComponent<UseAction>();
			action.GameObjectReference = others.gameObject;
			action.UseFunctionName = "Unscrew";
			action.ReleaseFunctionName = "StopUnscrew";
			action.UseFunctionName2 = "Screw";
			action.ReleaseFunctionName2 = "StopScrew";
			action.Label = PromptLabel.Unscrew;
			action.SetLabel(PromptLabel.Unscrew);
			action.MyUseBehaviour = UseBehaviour.Hold;
			BoxCollider col = others.GetComponent<BoxCollider>();
			col.isTrigger = true;
			col.enabled = false;
			others.gameObject.tag = "Drill";
			others.gameObject.layer = LayerMask.NameToLayer("Usable");

		}
		MyScrews = transform.GetComponentsInChildren<ScrewComponent>();
	}


	internal void OnFinishUnscrew()
	{
		if (!RepairingMode)
		{
			RepairingMode = true;
			if (_myMachine)
			{
				_myMachine.SetReapair(true);
			}
		}
		bool res = true;
		// A cover with no screws passes this check at once and becomes usable.
		foreach (ToolUseComponent control in MyScrews)
		{
			res &= control.IsUnscrew();
		}
		if (res)
		{
			gameObject.layer = LayerMask.NameToLayer("Usable");
			if (_myCollider)
			{
				_myCollider.enabled = true;
			}
		}
	}

	public void OnDetachEnd()
	{
		foreach (var obj in ObjectsUnder)
		{
			obj.OnCoverDetachEnd();
		}
	}

	void Start()
	{
		
	}

	public void PutBack()
	{
		gameObject.layer = LayerMask.NameToLayer("Default");
		if (_myCollider)
		{
			_myCollider.enabled = false;
		}

	}
	/// <summary>
	/// res becomes true when any screw is still in, which locks the cover. isallUnscrew is true
	/// only when no screw reports IsUnscrew, meaning every screw is back in, and that ends the
	/// repair. With no screws, the cover is not locked and the repair ends.
	/// </summary>
	internal void OnFinishScrew()
	{
		bool res = false;
		bool isallUnscrew = true;
		foreach (ToolUseComponent control in MyScrews)
		{
			res |= !control.IsUnscrew();
			isallUnscrew &= !control.IsUnscrew();
		}
		if (res)
		{
			gameObject.layer = LayerMask.NameToLayer("Default");
			// The RequireComponent on BoxCollider provides the collider used here.
			_myCollider.enabled = false;
		}
		if (isallUnscrew)
		{
			FinishRepair();
		}
	}

	private void FinishRepair()
	{
		Debug.Log("Repair finished");
		// The flag makes repeated finishes switch the machine out of repair mode only once.
		if (RepairingMode)
		{
			RepairingMode = false;
			if (_myMachine)
			{
				_myMachine.SetReapair(false);
			}
		}
	}

	private void OnAttachEnd()
	{
		foreach (var obj in ObjectsUnder)
		{
			obj.PutBack();
		}
	}
	/// <summary>
	/// A part already in ObjectsUnder is not added again, but it is passed to the machine's Repair
	/// registry on every call.
	/// </summary>
	public void AddMe(GameObject obj)
	{
		CheckAndRepair comp = obj.GetComponent<CheckAndRepair>();
		if (comp)
		{
			if (!ObjectsUnder.Contains(comp))
			{
				ObjectsUnder.Add(comp);
			}
			if (_myMachineControler)
			{
				_myMachineControler.Repair.AddMe(comp);
			}
		}
	}
	public void RemoveMe(GameObject obj)
	{
		CheckAndRepair comp = obj.GetComponent<CheckAndRepair>();
		if (comp)
		{
			if (ObjectsUnder.Contains(comp))
			{
				ObjectsUnder.Remove(comp);
			}
			if (_myMachineControler)
			{
				_myMachineControler.Repair.RemoveMe(comp);
			}
		}
	}

	/// <summary>
	/// The collider state is written only when a collider was found.
	/// </summary>
	public System.Collections.Generic.List<XmlKey> Serialize()
	{
		List<XmlKey> res = new List<XmlKey>();
		res.Add(new XmlKey("layer", gameObject.layer));
		if (_myCollider)
		{
			res.Add(new XmlKey("_myCollider.enabled", this._myCollider.enabled));
		}
		res.Add(new XmlKey("RepairingMode", this.RepairingMode));
		return res;
	}

	public void AfterDeserialize()
	{

	}
}
