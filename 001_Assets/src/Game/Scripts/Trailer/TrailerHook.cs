/*
 * Tracks a pickup hook that enters this trigger while no connection exists. On entry it shows
 * OnCanConnect, remembers the hook's Pickup, raises a mission event and enables that pickup's
 * outline and CanConnectHook flag. On exit it hides them again but keeps PickupCanConnect. The
 * three fields are saved as named keys.
 */
using System.Collections.Generic;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
	public class TrailerHook : MonoBehaviour, ISerializableComponent
	{
		private Trailer _Trailer;

		public Pickup PickupCanConnect;

		public GameObject OnCanConnect;

		public bool IsConnected;

		private void Start()
		{
			_Trailer = GetComponentInParent<Trailer>();
		}

		private void OnTriggerEnter(Collider other)
		{
			if ((bool)other.gameObject.GetComponent<PickupHook>() && !IsConnected)
			{
				OnCanConnect.SetActive(true);
				// The event fires on every entry, so re-entering the range raises it again.
				PickupCanConnect = other.gameObject.GetComponent<PickupHook>().Pickup;
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.PickupInTrailerRange);
				if ((bool)PickupCanConnect.OutlineOnCanConnect)
				{
					PickupCanConnect.OutlineOnCanConnect.SetActive(true);
					PickupCanConnect.CanConnectHook = true;
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if ((bool)other.gameObject.GetComponent<PickupHook>() && !IsConnected)
			{
				OnCanConnect.SetActive(false);
				// This uses the pickup remembered from the latest entry, not necessarily the one
				// that produced this exit collider.
				if ((bool)PickupCanConnect.OutlineOnCanConnect)
				{
					PickupCanConnect.OutlineOnCanConnect.SetActive(false);
					PickupCanConnect.CanConnectHook = false;
				}
			}
		}

		public List<XmlKey> Serialize()
		{
			List<XmlKey> list = new List<XmlKey>();
			list.Add(new XmlKey("PickupCanConnect", PickupCanConnect));
			list.Add(new XmlKey("IsConnected", IsConnected));
			list.Add(new XmlKey("OnCanConnect", OnCanConnect.activeSelf));
			return list;
		}

		public void Deserialize(List<XmlKey> data)
		{
			foreach (XmlKey key in data)
			{
				// Keys are matched by name, so their order does not matter. Unknown keys are
				// ignored, and a missing key leaves the current value.
				if (key.Key == "PickupCanConnect") PickupCanConnect = key.Value as Pickup;
				else if (key.Key == "IsConnected") IsConnected = key.GetBool();
				else if (key.Key == "OnCanConnect") OnCanConnect.SetActive(key.GetBool());
			}
		}

		public void AfterDeserialize()
		{
		}
	}
}
