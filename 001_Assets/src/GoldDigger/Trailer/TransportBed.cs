/*
 * Tracks saved pickable objects inside the bed's trigger and can lock them to the vehicle with
 * FixedJoints. OnTriggerStay collects them into ObjectsOnBedD. While nothing is frozen,
 * FixedUpdate empties that set each physics step, so it reflects only current contents.
 * FreezeObjetcs waits one fixed step, then FreezeNow joints the collected bodies. Unfreeze removes
 * the joints and restores parents; it also runs on its own once no machine has been controlled for
 * over 10 s. OnTriggerStay also raises a one-time mission event per TrackedObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
	public partial class TransportBed : MonoBehaviour, ISerializableComponent
	{
		/// <summary>
		/// The first TransportBed to run Awake keeps this; later ones leave it unchanged.
		/// </summary>
		public static TransportBed QuestInstance;

		public GameObject TrackedObject;
		private GameObject _lastTrackedObject;
		/// <summary>
		/// Set back to true whenever TrackedObject changes, so the PutOnPickup event fires once per
		/// tracked object.
		/// </summary>
		public bool _sendOnce = true;
		public Dictionary<SaveSystem.SaveMe, int> ObjectsOnBedD = new Dictionary<SaveSystem.SaveMe, int>();
		public Dictionary<Rigidbody, FixedJoint> Joints = new Dictionary<Rigidbody, FixedJoint>();
		public List<GameObject> Renderers = new List<GameObject>();
		public List<GameObject> GameObjects = new List<GameObject>();
		private List<Mesh> _skinnedMeshesToDestroy = new List<Mesh>();
		private Vector3 exents;
		public MachineController MyMachine;
		public Trailer MyTrailer;
		public Rigidbody MyRigidbody;
		private int layerpickable;
		private int layerpicked;

		public bool ObjectsFreezed = false;
		public bool ObjectCheckCollision = false;
		private float timeUnFreeze = 0f;
		private List<XmlKey> data;

		private void Awake()
		{
			if (QuestInstance == null)
			{
				QuestInstance = this;
			}
			BoxCollider component = GetComponent<BoxCollider>();
			// The full box size, not half of it, and not scaled by the transform.
			exents = component.size;
			MyMachine = GetComponentInParent<MachineController>();
			MyTrailer = GetComponentInParent<Trailer>();
			MyRigidbody = GetComponentInParent<Rigidbody>();
			layerpickable = LayerMask.NameToLayer("Pickable");
			layerpicked = LayerMask.NameToLayer("PickedObject");
		}

		public IEnumerator FreezeObjectsCorutine()
		{
			// Trigger collection continues during the wait, so the set gathered over that fixed
			// step is what FreezeNow joints.
			ObjectCheckCollision = true;
			yield return new WaitForFixedUpdate();
			ObjectCheckCollision = false;
			FreezeNow();
		}

		// Fixes every saved object lying on the bed to the vehicle with a joint.
		public void FreezeNow()
		{
			foreach (SaveSystem.SaveMe saveMe in ObjectsOnBedD.Keys)
			{
				Rigidbody body = saveMe.GetComponent<Rigidbody>();
				// Bodies already in Joints are skipped, so repeated calls only add newly arrived
				// objects.
				if (body == null || Joints.ContainsKey(body))
					continue;
				FixedJoint joint = body.gameObject.AddComponent<FixedJoint>();
				joint.connectedBody = MyRigidbody;
				Joints.Add(body, joint);
				GameObjects.Add(body.gameObject);
			}
			// If no body could be jointed, the bed stays unfrozen, and FixedUpdate keeps clearing
			// the set.
			ObjectsFreezed = Joints.Count > 0;
		}

		public void FreezeObjetcs()
		{
			StartCoroutine(FreezeObjectsCorutine());
		}

		public void Unfreeze()
		{
			foreach (GameObject gameObject in GameObjects)
			{
				Debug.Log("unfreeze: " + gameObject.gameObject.name);
				if (gameObject.transform.parent == base.transform)
				{
					// Only objects parented directly to the bed are moved: to the machine's parent
					// if there is a machine, otherwise to the trailer's parent.
					gameObject.transform.SetParent((!(MyMachine != null)) ? MyTrailer.transform.parent : MyMachine.transform.parent);
				}
				gameObject.SetActive(true);
			}
			foreach (KeyValuePair<Rigidbody, FixedJoint> joint in Joints)
			{
				Object.Destroy(joint.Value);
			}
			// The decrement and increment cancel, so the index stays at 0. Each pass destroys and
			// removes the first entry until the list is empty.
			for (int i = 0; i < Renderers.Count; i--, i++)
			{
				Object.Destroy(Renderers[i].gameObject);
				Renderers.RemoveAt(i);
			}
			for (int j = 0; j < _skinnedMeshesToDestroy.Count; j--, j++)
			{
				Object.Destroy(_skinnedMeshesToDestroy[j]);
				_skinnedMeshesToDestroy.RemoveAt(j);
			}
			_skinnedMeshesToDestroy.Clear();
			Joints.Clear();
			ObjectsFreezed = false;
			GameObjects.Clear();
		}

		private void FixedUpdate()
		{
			if (!ObjectsFreezed)
			{
				ObjectsOnBedD.Clear();
			}
			if (TrackedObject != _lastTrackedObject)
			{
				_lastTrackedObject = TrackedObject;
				_sendOnce = true;
			}
			// With a 0.02-s fixed step, this unfreezes after about 501 uncontrolled steps. The
			// timer resets whenever a machine is controlled or nothing is frozen.
			if (Singleton<Player>.Instance.GetControlledMachine() == null && ObjectsFreezed && timeUnFreeze > 10f)
			{
				Unfreeze();
			}
			else if (Singleton<Player>.Instance.GetControlledMachine() == null && ObjectsFreezed)
			{
				timeUnFreeze += Time.fixedDeltaTime;
			}
			else
			{
				timeUnFreeze = 0f;
			}
		}

		private void OnTriggerStay(Collider col)
		{
			// Once frozen, new objects are ignored only during the one-step wait of
			// FreezeObjectsCorutine.
			if (ObjectsFreezed && ObjectCheckCollision)
			{
				return;
			}
			if (col.gameObject.layer != layerpickable && col.gameObject.layer != layerpicked)
			{
				return;
			}
			GoldDiggerS.SaveMe componentInParent = col.GetComponentInParent<GoldDiggerS.SaveMe>();
			Rigidbody component = col.GetComponent<Rigidbody>();
			// Only colliders that have their own Rigidbody and a SaveMe above them count, and each
			// SaveMe is added once.
			if ((bool)componentInParent && (bool)component && !ObjectsOnBedD.ContainsKey(componentInParent))
			{
				ObjectsOnBedD.Add(componentInParent, 0);
			}
			if (_sendOnce && (bool)TrackedObject && col.gameObject.layer == layerpickable && col.transform.IsChildOf(TrackedObject.transform))
			{
				_sendOnce = false;
				Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.PutOnPickup, base.gameObject, TrackedObject);
			}
		}

		public bool TransformInExtents(Vector3 otherpos)
		{
			Vector3 position = base.transform.position;
			Vector3 vector = otherpos - position;
			// Each offset axis is compared with the rotated full size. For example, unrotated with
			// size (2, 1, 4), the offset (1.5, 0.5, 3) counts as inside.
			Vector3 vector2 = base.transform.TransformDirection(exents);
			if (Mathf.Abs(vector.x) < Mathf.Abs(vector2.x) && Mathf.Abs(vector.y) < Mathf.Abs(vector2.y) && Mathf.Abs(vector.z) < Mathf.Abs(vector2.z))
			{
				return true;
			}
			return false;
		}

		private IEnumerator AddObject(RigidbodyVelocittyLimit lim)
		{
			yield return new WaitForSeconds(5f);
			// A limiter destroyed during the 5-s wait compares equal to null and is skipped.
			if (lim != null)
			{
				lim.enabled = true;
			}
		}

		public List<XmlKey> Serialize()
		{
			List<XmlKey> list = new List<XmlKey>();
			int num = 0;
			list.Add(new XmlKey("ObjectsFreezed", ObjectsFreezed));
			list.Add(new XmlKey("GameObjectsCount", GameObjects.Count));
			foreach (GameObject gameObject in GameObjects)
			{
				// Keys are numbered GameObjects0 up to GameObjectsCount - 1.
				list.Add(new XmlKey("GameObjects" + num, gameObject));
				num++;
			}
			return list;
		}

		public void Deserialize(List<XmlKey> newdata)
		{
			// The keys are only kept in data; nothing is applied to the bed here.
			data = newdata;
		}

		private IEnumerator FreezeAfterSave()
		{
			yield return new WaitForEndOfFrame();
			FreezeNow();
		}

		private IEnumerator _FreezeObjects()
		{
			// Together with the coroutine it starts, this delays the joints by two fixed steps.
			yield return new WaitForFixedUpdate();
			FreezeObjetcs();
		}
	}
}
