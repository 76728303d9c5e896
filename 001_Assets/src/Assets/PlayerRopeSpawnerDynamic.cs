/*
 * Builds a physics rope from spawned rigidbody cubes strung between two end objects, filling in
 * the base spawner's hooks. SpawnSphere appends a cube and calls CreateRope, which hands
 * RopeDynamic the start end, every cube and the end end, in that order. TurnPhysics switches the
 * cubes between kinematic and simulated, together with MyDynRopes and midpoint calculation. While
 * folding, FoldRope picks up the last point on a timer. Serialize saves the trommel position, the
 * attachment state and, when cubes exist, each cube with orientation and physics flag, and
 * PrepareData restores which end acts as start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger {
	public class PlayerRopeSpawnerDynamic : PlayerRopeSpawner {

		/// <summary>
		/// Ordered from _StartRope towards _EndRope. FlipLine reverses it whenever the ends swap,
		/// so this order always matches the joint chain.
		/// </summary>
		public List<Rigidbody> RopeGameobjectsRigid;

		public RopeLineDynamic RopeDynamic;
		public MyRopesDynamic MyDynRopes;

		/// <summary>
		/// Last value passed to TurnPhysics, saved by Serialize. It is stored before TurnPhysics
		/// can return early.
		/// </summary>
		bool _PhysIsOn;

		/// <summary>
		/// Countdown in seconds to the next point pickup while folding. It is reset to
		/// FoldRopeDeltaTime at the start of folding and after each pickup.
		/// </summary>
		float   _lastPointTime = 1;
		public float FoldRopeDeltaTime = 0.5f;
		public float FoldRopeDuistanceMul = 1.5f;

		protected override void TurnPhysics(bool IsOn) {
			_PhysIsOn = IsOn;
			// The rigidbodies are only retoggled when MyDynRopes is not already in the requested
			// state.
			if (MyDynRopes.enabled == IsOn) return;
			foreach(Rigidbody rb in RopeGameobjectsRigid) rb.isKinematic = !IsOn;
			MyDynRopes.enabled = IsOn;
			RopeDynamic.CalculateMidPoints = IsOn;
		}

		protected override void Awake() {
			base.Awake();
			IsDynamic = true;
			_myRopetype = GetComponent<RopeType2>();
			RopeDynamic.InvertZ = InvertZ;
		}

		protected override void RopeGameObjectsClear() {
			// Walks backwards so that RemoveAt never shifts an index that is still to be visited.
			for (int i = RopeGameobjectsRigid.Count-1; i >= 0; i--) {
				Destroy(RopeGameobjectsRigid[i].gameObject);
				RopeGameobjectsRigid.RemoveAt(i);
				// This runs once per cube, so with an empty list MyDynRopes is left as it is.
				MyDynRopes.enabled = false;
			}
		}

		protected override int RopeGameObjectsCount() {
			return RopeGameobjectsRigid.Count;
		}

		protected override GameObject RopeGameObjectsGet(int i) {
			return RopeGameobjectsRigid[i].gameObject;
		}

		protected override Vector3 RopeGameObjectsPosition(int i) {
			return RopeGameobjectsRigid[i].position;
		}

		protected override void RopeGameObjectsRemoveAt(int i) {
			Rigidbody go = RopeGameobjectsRigid[i];
			RopeGameobjectsRigid.RemoveAt(i);
			// Skips Destroy when the entry is already null or destroyed.
			if (go) Destroy(go.gameObject);
			MyDynRopes.BuildRope();
		}

		protected override void StartFoldRope() {
			TurnPhysics(true);
			_lastPointTime = FoldRopeDeltaTime;
			return;
		}

		protected override void StopFoldRope() {
			TurnPhysics(false);
		}
		protected override void FoldRope() {
			_lastPointTime -= Time.deltaTime;
			// With the defaults, at most one point is picked up every 0.5 s, and only while
			// distance is under dropDistance × 1.5.
			if (_lastPointTime <= 0 && distance < PlayerRopeSpawner.dropDistance*FoldRopeDuistanceMul) {
				_lastPointTime = FoldRopeDeltaTime;
				PickedUpLastPoint();
			}
		}

		protected override void SpawnSphere(Vector3 position, Vector3 dropDirection) {
			GameObject newBox = (GameObject) Instantiate(BoxPrefab, position, Quaternion.identity); //the box which is used to drop the rope
			newBox.transform.SetParent(RopePointsParent.transform);
			newBox.GetComponent<RopeDropCube>().OnDropDirection = dropDirection;
			// Appended at the end, so the new cube sits next to _EndRope in the chain.
			RopeGameobjectsRigid.Add(newBox.GetComponent<Rigidbody>());
			CreateRope();
		}

		public override void UpdateColliders() {
		}

		// swap start and end
		public override void FlipLine(GameObject pickedUpGameobject) {
			// Picking up the current _EndRope changes nothing. Picking up EndRope restores the
			// original orientation, and anything else makes StartRope the end.
			if (pickedUpGameobject != _EndRope) {
				if (pickedUpGameobject == EndRope) {
					_StartRope = StartRope;
					_EndRope = EndRope;
				} else {
					_StartRope = EndRope;
					_EndRope = StartRope;
				}
				RopeGameobjectsRigid.Reverse();
			}
			UpdateColliders();
		}

		public override void CreateRope(bool CreateWithEnd = false, float smoothnes = 1) {
			_lastRopeCreate = CreateWithEnd;
			// With 0 or 1 cube, the rope is cleared instead of built. With 3 cubes, Rjoints
			// becomes start, 3 cubes, end, which is 5 bodies.
			if (RopeGameobjectsRigid.Count > 1) {
				GetComponent<RopeType2>().startRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(false);
				GetComponent<RopeType2>().endRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(false);
				RopeDynamic.Rjoints.Clear();
				// CreateWithEnd also reapplies the material captured by PrepareData and switches
				// physics on.
				if (CreateWithEnd) {
					RopeDynamic.material = _usedMaterial;
					TurnPhysics(true);
				}
				RopeDynamic.Rjoints.Add(_StartRope.GetComponent<Rigidbody>());
				RopeDynamic.Rjoints.AddRange(RopeGameobjectsRigid);
				RopeDynamic.Rjoints.Add(_EndRope.GetComponent<Rigidbody>());
				RopeDynamic.BuildRope();
			}
			else {
				RopeDynamic.Clear();
				MyDynRopes.enabled = false;
			}
		}

		void OnDrawGizmos() {
			Gizmos.color = Color.red;
			if (RopeDynamic) {
				foreach(Rigidbody point in RopeDynamic.Rjoints) { Gizmos.DrawWireSphere(point.position, 0.03f); }
			}
        }

		public override List<SaveSystem.XmlKey> Serialize() {
			List<SaveSystem.XmlKey> data = new List<SaveSystem.XmlKey>();
			data.Add(new SaveSystem.XmlKey("RopeTrommelPosition", _myRopetype.RopeTrommel.transform.position));
			// True only when neither end is attached.
			data.Add(new SaveSystem.XmlKey("RespawnAsTrommel", (!EndRope.GetComponent<Holdable>().IsAttached() && ! StartRope.GetComponent<Holdable>().IsAttached())));
			if (RopeGameobjectsRigid.Count > 0) {
				SaveSystem.XmlGameObject[] objects =new SaveSystem.XmlGameObject[RopeGameobjectsRigid.Count];
				for (int i = 0; i < objects.Length; i++) {
					objects[i] = new SaveSystem.XmlGameObject(RopeGameobjectsRigid[i].gameObject);
					objects[i].Serialize();
				}
				data.Add(new SaveSystem.XmlKey("RopeObjects", objects));
				data.Add(new SaveSystem.XmlKey("OneSideConnected", _myRopetype.OneSideConnected));
				data.Add(SaveSystem.XmlKey.SerializeGameObject("StartRope", StartRope));
				data.Add(new SaveSystem.XmlKey("isStatrAttached", _StartRope.GetComponent<Holdable>().IsAttached()));
				data.Add(SaveSystem.XmlKey.SerializeGameObject("EndRope", EndRope));
				data.Add(new SaveSystem.XmlKey("isEndAttached", _EndRope.GetComponent<Holdable>().IsAttached()));
				data.Add(new SaveSystem.XmlKey("_lastRopeCreate", _lastRopeCreate));
				// True when the ends are swapped; PrepareData(true) reproduces this.
				data.Add(new SaveSystem.XmlKey("IsInverse", (_StartRope != StartRope)));
				data.Add(new SaveSystem.XmlKey("_PhysIsOn", _PhysIsOn));
			}
			return data;
        }

		void PrepareData(bool inverse) {
			if (inverse) {
				_StartRope = EndRope;
				_EndRope = StartRope;
			} else {
				_StartRope = StartRope;
				_EndRope = EndRope;
			}
			// Captured here so that CreateRope(true) can reapply it.
			_usedMaterial = RopeDynamic.material;


		}
	}
}
