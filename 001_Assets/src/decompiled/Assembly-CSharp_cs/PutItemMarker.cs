/*
 * A marker that sends EnterPutItemMarker once ItemToPutHere lies within Dist of it. The item must
 * also not be held by the gravity gun and must lie outside the transport bed's extents. The event
 * is recorded as sent only if MissionManager accepts it.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

public class PutItemMarker : Marker
{
	public GameObject ItemToPutHere;

	public float Dist = 1f;

	private Transform _tr;

	private float _sqrDist;

	private Transform _my;

	private void Start()
	{
		// With no item set, _tr and _my stay null, and Update's first condition keeps them from
		// being used.
		if (!ItemToPutHere)
		{
			return;
		}
		Debug.Log(ItemToPutHere.name);
		this._tr = ItemToPutHere.transform;
		// Squared so Update can compare against SqrMagnitude without a square root; a Dist of 2
		// gives 4.
		this._sqrDist = Dist * Dist;
		_my = base.transform;
	}

	private void Update()
	{
		if ((bool)ItemToPutHere && !(Singleton<GravityGun>.Instance.PickedObject != null) && !EnterMarkerEventSent && (Vector3.SqrMagnitude(_tr.position - _my.position) < _sqrDist && NotInPickup()) && Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.EnterPutItemMarker, base.gameObject))
		{
			EnterMarkerEventSent = true;
		}
	}

	private bool NotInPickup()
	{
		// With no transport bed present, the item always counts as not in pickup.
		if (GoldDigger.TransportBed.QuestInstance == null)
		{
			return true;
		}
		return !GoldDigger.TransportBed.QuestInstance.TransformInExtents(_tr.position);
	}
}
