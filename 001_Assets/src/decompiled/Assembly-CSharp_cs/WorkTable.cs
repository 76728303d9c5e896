/*
 * A repair bench. AtachObject takes a damaged part whose CurrLifetime is below MaxLifetime and
 * whose Holdable type is covered by one of the player's blueprints. It looks up the matching
 * FixedParts entry for the animation, duration and placement, then freezes the part on the table
 * and starts fixing at once. Update advances FixPct, loops the working sound and, at 1, repairs
 * the part and hands it to the gravity gun. OnTriggerEnter only shows hints and CanAtach repeats
 * the same checks. A coroutine re-checks every two seconds which decorative parts to show for the
 * owned blueprint types.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GoldDigger;

public class WorkTable : MonoBehaviour
{
	[Serializable]
	public struct WorkTablePartToRepair
	{
		public AnimationClip RepairAnimationClip;

		public Holdable FixedPart;

		public float RepairDuration;
	}

	[Serializable]
	public struct WorkTableParts
	{
		public GameObject objectToShow;

		public GoldDigger.Blueprint.BlueprintType BlueprintType;
	}

	public GameObject FixedPartPrefab;

	public GameObject BrokenPart;

	public List<WorkTablePartToRepair> FixedParts;

	public UnityEngine.UI.Image[] FixIcons;

	public UnityEngine.UI.Image FixCircle;

	/// <summary>
	/// Not read by any method here; placement comes from FixedPartPrefab's local pose.
	/// </summary>
	public Vector3 PartPosition = new Vector3(-0.472f, 0.539f, -0.307f);

	/// <summary>
	/// Fraction of the repair done per second, set to 1 divided by RepairDuration; a 4 second
	/// repair gives 0.25.
	/// </summary>
	public float FixSpeed = 1f;

	public UseAction FixAction;

	public AudioClip WorkingClip;

	private bool HasPart;

	private bool IsFixing;

	/// <summary>
	/// Progress from 0 to 1, mirrored into FixCircle.fillAmount.
	/// </summary>
	private float FixPct;

	public Animation MyAnimation;

	private AudioSource MySource;

	public List<WorkTableParts> WorkTablePartsList;

	private void Awake()
	{
		this.MySource = Utils.GetNewAudioSource(base.gameObject, looped: true, this.WorkingClip);
		this.MyAnimation = base.GetComponent<Animation>();
		UnityEngine.UI.Image[] fixIcons = this.FixIcons;
		for (int i = 0; i < fixIcons.Length; i++)
		{
			// A zero duration hides the icons immediately at startup.
			fixIcons[i].CrossFadeAlpha(0f, 0f, ignoreTimeScale: false);
		}
	}

	private void Update()
	{
		if (this.IsFixing)
		{
			// The Min keeps FixPct at exactly 1 at the end, so the equality test below is reached.
			this.FixPct = Mathf.Min(this.FixPct + this.FixSpeed * Time.deltaTime, 1f);
			this.FixCircle.fillAmount = this.FixPct;
			if (this.FixPct == 1f)
			{
				this.HasPart = false;
				this.IsFixing = false;
				this.FixPct = 0f;
				UnityEngine.UI.Image[] fixIcons = this.FixIcons;
				for (int i = 0; i < fixIcons.Length; i++)
				{
					fixIcons[i].CrossFadeAlpha(0f, 0.5f, ignoreTimeScale: false);
				}
				// The part is repaired before it is unparented and given to the gravity gun, so it
				// is picked up already fixed.
				this.BrokenPart.GetComponent<CheckAndRepair>().Repair();
				this.BrokenPart.transform.SetParent(null);
				Singleton<GravityGun>.Instance.PickObject(this.BrokenPart.gameObject);
				this.BrokenPart = null;
				// Restores the layer that AtachObject switched to Usable while the part sat on the
				// table.
				base.gameObject.layer = LayerMask.NameToLayer("Default");
			}
			if (this.MySource != null && !this.MySource.isPlaying)
			{
				this.MySource.Play();
			}
		}
		else if (this.MySource != null && this.MySource.isPlaying)
		{
			this.MySource.Stop();
		}
	}

	public void OnFix(int value)
	{
		// Any value other than 1 pauses fixing, and without a part fixing cannot resume; progress
		// is kept while paused.
		this.IsFixing = (this.HasPart && value == 1);
	}

	private void OnTriggerEnter(Collider objectToAtach)
	{
		// Each branch only shows a hint explaining why the part is not accepted: the table is
		// busy, the part is already repaired, or no blueprint covers it.
		if (this.HasPart && (bool)objectToAtach.gameObject.GetComponent<CheckAndRepair>() && objectToAtach.gameObject.GetComponent<CheckAndRepair>().CurrLifetime < objectToAtach.gameObject.GetComponent<CheckAndRepair>().MaxLifetime)
		{
			Singleton<HUD>.Instance.ShowHint("WORK_TABLE_NOT_EMPTY");
		}
		else if (!this.HasPart && (bool)objectToAtach.gameObject.GetComponent<CheckAndRepair>() && objectToAtach.gameObject.GetComponent<CheckAndRepair>().CurrLifetime >= objectToAtach.gameObject.GetComponent<CheckAndRepair>().MaxLifetime)
		{
			Singleton<HUD>.Instance.ShowHint("WORK_TABLE_PART_IS_ALREADY_REPAIRED");
		}
		else if (!this.HasPart && (bool)objectToAtach.gameObject.GetComponent<CheckAndRepair>() && objectToAtach.gameObject.GetComponent<CheckAndRepair>().CurrLifetime < objectToAtach.gameObject.GetComponent<CheckAndRepair>().MaxLifetime && !this.HaveBlueprint(objectToAtach.gameObject.GetComponent<Holdable>().Type))
		{
			Singleton<HUD>.Instance.ShowHint("WORK_TABLE_NO_BLUEPRINT");
		}
	}

	public void AtachObject(GameObject objectToAtach)
	{
		if (!this.HasPart && (bool)objectToAtach.gameObject.GetComponent<CheckAndRepair>() && objectToAtach.gameObject.GetComponent<CheckAndRepair>().CurrLifetime < objectToAtach.gameObject.GetComponent<CheckAndRepair>().MaxLifetime && this.HaveBlueprint(objectToAtach.gameObject.GetComponent<Holdable>().Type))
		{
			// The first entry with a matching type wins; if none matches, FixedPartPrefab and
			// FixSpeed keep their earlier values.
			foreach (WorkTablePartToRepair fixedPart in this.FixedParts)
			{
				if (objectToAtach.gameObject.GetComponent<Holdable>().Type == fixedPart.FixedPart.Type)
				{
					this.FixedPartPrefab = fixedPart.FixedPart.gameObject;
					this.MyAnimation.AddClip(fixedPart.RepairAnimationClip, fixedPart.RepairAnimationClip.name);
					this.MyAnimation.Play(fixedPart.RepairAnimationClip.name);
					this.FixSpeed = 1f / fixedPart.RepairDuration;
					break;
				}
			}
			this.HasPart = true;
			this.IsFixing = true;
			this.FixPct = 0f;
			UnityEngine.UI.Image[] fixIcons = this.FixIcons;
			for (int i = 0; i < fixIcons.Length; i++)
			{
				fixIcons[i].CrossFadeAlpha(1f, 0.5f, ignoreTimeScale: false);
			}
			// The gun drops the part before it is made kinematic and parented, so the gun no
			// longer holds it when it is placed.
			Singleton<GravityGun>.Instance.DropObject(false);
			this.BrokenPart = objectToAtach.gameObject;
			this.BrokenPart.GetComponent<Rigidbody>().isKinematic = true;
			// The part takes the fixed part's parent and local pose.
			this.BrokenPart.transform.SetParent(this.FixedPartPrefab.transform.parent);
			this.BrokenPart.transform.localPosition = this.FixedPartPrefab.transform.localPosition;
			this.BrokenPart.transform.localRotation = this.FixedPartPrefab.transform.localRotation;
			base.gameObject.layer = LayerMask.NameToLayer("Usable");
		}
	}

	/// <summary>
	/// Returns true when any blueprint lists the type among its SupportedTypes, and false when the
	/// player has no blueprint list.
	/// </summary>
	private bool HaveBlueprint(Holder.HolderType type)
	{
		if (Singleton<Player>.Instance.Blueprints != null)
		{
			foreach (GoldDigger.Blueprint blueprint in Singleton<Player>.Instance.Blueprints)
			{
				Holder.HolderType[] supportedTypes = blueprint.SupportedTypes;
				foreach (Holder.HolderType holderType in supportedTypes)
				{
					if (type == holderType)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool CanAtach(CheckAndRepair objectToAtach)
	{
		// Three rejections: the table is busy, the part is already at full lifetime, or no
		// blueprint covers the part; a null argument passes every check and returns true.
		if (this.HasPart && (bool)objectToAtach && objectToAtach.CurrLifetime < objectToAtach.MaxLifetime)
		{
			return false;
		}
		if (!this.HasPart && (bool)objectToAtach && objectToAtach.gameObject.GetComponent<CheckAndRepair>().CurrLifetime == objectToAtach.MaxLifetime)
		{
			return false;
		}
		if (!this.HasPart && (bool)objectToAtach && objectToAtach.CurrLifetime < objectToAtach.MaxLifetime && !this.HaveBlueprint(objectToAtach.gameObject.GetComponent<Holdable>().Type))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Waits two seconds, hides every listed object and shows those whose BlueprintType matches an
	/// owned blueprint. It then starts a new copy of itself, which repeats every two seconds until
	/// OnDisable stops all coroutines.
	/// </summary>
	public IEnumerator CheckWorkTableParts()
	{
		yield return new WaitForSeconds(2f);
		foreach (WorkTableParts part in this.WorkTablePartsList)
		{
			part.objectToShow.SetActive(value: false);
		}
		foreach (GoldDigger.Blueprint blueprint in Singleton<Player>.Instance.Blueprints)
		{
			foreach (WorkTableParts item in this.WorkTablePartsList)
			{
				if (blueprint != null && blueprint.MyType == item.BlueprintType)
				{
					item.objectToShow.SetActive(value: true);
				}
			}
		}
		this.StartCoroutine(this.CheckWorkTableParts());
	}

	private void OnEnable()
	{
		this.StartCoroutine(this.CheckWorkTableParts());
	}

	private void OnDisable()
	{
		this.StopAllCoroutines();
	}
}
