/*
 * Lays a rope behind the player as they walk. While drop mode is on, Update spawns marker objects
 * from BoxPrefab about every dropDistance. CreateRope then turns the start anchor, the grounded
 * markers and, when asked, the end anchor into a Catmull-Rom-smoothed joint list that RopeLine
 * builds. StartMakeRope and ContinueMakeRope turn drop mode on, block checkpoint saves under the
 * "Rope" key and swap in the outline material. PauseMakeRope and EndMakeRope turn it off, restore
 * the material and rebuild. _StartRope and _EndRope are working copies of StartRope and EndRope
 * that inverse starts or FlipLine may swap. RopeGameobjects runs from the working start outward,
 * and virtual accessors and empty hooks let subclasses change storage and physics.
 */
namespace GoldDigger
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayerRopeSpawner : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        public GameObject RopePointsParent;
        public List<GameObject> RopeGameobjects;
        public RopeLine Rope;
        protected RopeType2 _myRopetype;
        public GameObject BoxPrefab;
        public bool UseLBeetwenStartAndEnd;
        public GameObject StartRope;
        public GameObject EndRope;
        public Material OutlineMaterial;
        public bool InvertZ;
        public bool InvertY;
        /// <summary>
        /// Static, so every spawner shares it. It is both the walking distance between spawned
        /// markers and the spring joint's maxDistance.
        /// </summary>
        public static float dropDistance = 1.6f;
        /// <summary>
        /// Adds or subtracts player speed times frame time in Update, and is reset to zero on
        /// start, on each spawn and on each pick-up.
        /// </summary>
        protected float _currentTime;
        protected bool _dropBox;
        protected Vector3 _startPosition;
        internal GameObject _StartRope;
        internal GameObject _EndRope;
        /// <summary>
        /// The rope's normal material, saved before OutlineMaterial is swapped in and restored when
        /// drop mode ends.
        /// </summary>
        protected Material _usedMaterial;
        protected Vector3 _lastPlayerPosition;
        /// <summary>
        /// Whether the last CreateRope call included the end anchor; it is written by Serialize.
        /// </summary>
        protected bool _lastRopeCreate;
        public float MaxRopeLength = 20f;
        public int MaxObjects = 20;
        /// <summary>
        /// Spline control points from the last CreateRope call, drawn as yellow gizmos.
        /// </summary>
        protected List<Vector3> positions = new List<Vector3>();
        public bool IsDynamic;
        /// <summary>
        /// Spring strength for LastJoint; its damper is one tenth of this, so the default 10000
        /// gives 1000.
        /// </summary>
        public float lastjointspring = 10000f;
        private SpringJoint LastJoint;
        /// <summary>
        /// Player distance to the last marker in Update, or 10 when there are fewer than two
        /// markers.
        /// </summary>
        protected float distance;

        protected virtual void Awake()
        {
            this._myRopetype = base.GetComponent<RopeType2>();
        }

        public virtual void CreateRope(bool CreateWithEnd = false, float smoothnes = 1f)
        {
            this._lastRopeCreate = CreateWithEnd;
            // Building needs at least two markers. With fewer, only the colliders are refreshed
            // and the old joints stay in place.
            if (this.RopeGameObjectsCount() > 1)
            {
                base.GetComponent<RopeType2>().startRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(false);
                base.GetComponent<RopeType2>().endRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(false);
                this.Rope.ClearJoints();
                this.positions.Clear();
                // The guide points lie 0.25 and 0.5 behind the start anchor along its forward
                // axis, or ahead of it when InvertZ is set. The 0.5 point is the incoming tangent
                // for the first segment, which begins at the anchor.
                this.positions.Add(this._StartRope.transform.position - ((this._StartRope.transform.forward * 0.25f) * ((float) (this.InvertZ ? -1 : 1))));
                this.positions.Add(this._StartRope.transform.position - ((this._StartRope.transform.forward * 0.5f) * ((float) (this.InvertZ ? -1 : 1))));
                this.positions.Add(this._StartRope.transform.position);
                // Markers are taken in order up to the first one that is not on the ground;
                // grounded markers after it are left out of this build.
                for (int i = 0; i < this.RopeGameObjectsCount(); i++)
                {
                    if (!this.RopeGameobjects[i].GetComponent<RopeDropCube>().isOnGround)
                    {
                        break;
                    }
                    this.positions.Add(this.RopeGameobjects[i].transform.position);
                }
                // With the end anchor, the spline's last endpoint is the anchor itself and the
                // third point after it only shapes the tangent. Without it, the last grounded
                // marker is the endpoint and a point 0.5 behind it acts as the tangent guide.
                if (CreateWithEnd)
                {
                    this.Rope.material = this._usedMaterial;
                    this.positions.Add((this._EndRope.transform.position + ((this._EndRope.transform.forward * 0.25f) * ((float) (this.InvertZ ? -1 : 1)))) - ((this._EndRope.transform.up * 0.2f) * ((float) (this.InvertY ? -1 : 1))));
                    this.positions.Add(this._EndRope.transform.position);
                    this.positions.Add((this._EndRope.transform.position - ((this._EndRope.transform.forward * 0.25f) * ((float) (this.InvertZ ? -1 : 1)))) - ((this._EndRope.transform.up * 0.2f) * ((float) (this.InvertY ? -1 : 1))));
                }
                else
                {
                    this.positions.Add(this.RopeGameObjectsGet(this.RopeGameObjectsCount() - 1).transform.position - ((this.RopeGameObjectsGet(this.RopeGameObjectsCount() - 1).transform.forward * 0.5f) * ((float) (this.InvertZ ? -1 : 1))));
                }
                this.Rope.joints.Add(this._StartRope.transform.position);
                // Each pass draws the segment from positions[j] to positions[j+1], using the
                // points on either side as guides. The first segment starts at the anchor, and the
                // last ends at positions[Count-2].
                for (int j = 2; j < (this.positions.Count - 2); j++)
                {
                    Vector3 p = this.positions[j - 1];
                    Vector3 vector2 = this.positions[j];
                    Vector3 vector3 = this.positions[j + 1];
                    Vector3 vector4 = this.positions[j + 2];
                    // smoothnes is the step in t, so 0.25 adds samples at 0.25, 0.5 and 0.75 plus
                    // the endpoint. A step of 1 adds only the endpoints, giving straight pieces. A
                    // step of zero or less never ends the loop.
                    for (float num3 = 0f; num3 < 1f; num3 += smoothnes)
                    {
                        Vector3 item = ReturnCatmullRom(num3, p, vector2, vector3, vector4);
                        // t = 0 reproduces the segment's start point, which was already added as
                        // the previous endpoint or the anchor.
                        if (num3 == 0f)
                        {
                            continue;
                        }
                        this.Rope.joints.Add(item);
                    }
                    this.Rope.joints.Add(vector3);
                }
                this.Rope.BuildRope();
                // Every rigidbody under the built rope is set kinematic, so the laid rope does not
                // move under physics.
                UnityEngine.Rigidbody[] componentsInChildren = this.Rope.GetComponentsInChildren<UnityEngine.Rigidbody>();
                for (int k = 0; k < componentsInChildren.Length; k++)
                {
                    componentsInChildren[k].isKinematic = true;
                }
            }
            this.UpdateColliders();
        }

        private void CreateJoint()
        {
            // Adds at most one joint. It needs at least two markers and links the last marker to
            // the one before it.
            if (this.LastJoint)
            {
                return;
            }
            Rigidbody body = this.RopeGameObjectsGet(this.RopeGameObjectsCount() - 1).GetComponent<Rigidbody>();
            Rigidbody body2 = this.RopeGameObjectsGet(this.RopeGameObjectsCount() - 2).GetComponent<Rigidbody>();
            this.LastJoint = body.gameObject.AddComponent<SpringJoint>();
            this.LastJoint.maxDistance = dropDistance;
            this.LastJoint.connectedBody = body2;
            this.LastJoint.spring = this.lastjointspring;
            this.LastJoint.damper = this.lastjointspring * 0.1f;
        }

        /// <summary>
        /// Turns drop mode back on without clearing markers, unlike StartMakeRope.
        /// </summary>
        public void ContinueMakeRope()
        {
            SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance.DontAllowSave(true, "Rope");
            this._dropBox = true;
            this.Rope.material = this.OutlineMaterial;
            base.GetComponent<RopeType2>().endRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(true);
            this.TurnPhysics(false);
        }

        public void EndMakeRope()
        {
            this.RemoveJoint();
            SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance.DontAllowSave(false, "Rope");
            this._dropBox = false;
            // The final build includes the end anchor and uses a fine step of 0.05, giving about
            // 20 samples per segment.
            this.CreateRope(true, 0.05f);
            Singleton<HUD>.Instance.SetPrompt2(false, string.Empty, null);
        }

        public virtual void FlipLine(GameObject pickedUpGameobject)
        {
            // If the picked object is already the working end, nothing is swapped. Otherwise
            // picking EndRope makes it the end, and any other object makes StartRope the end. The
            // marker list is then reversed so it still runs from the new start.
            if (pickedUpGameobject != this._EndRope)
            {
                if (pickedUpGameobject == this.EndRope)
                {
                    this._StartRope = this.StartRope;
                    this._EndRope = this.EndRope;
                }
                else
                {
                    this._StartRope = this.EndRope;
                    this._EndRope = this.StartRope;
                }
                this.RopeGameobjects.Reverse();
            }
            this.UpdateColliders();
        }

        protected virtual void FoldRope()
        {
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            if (this.Rope && (this.Rope.joints != null))
            {
                foreach (Vector3 vector in this.Rope.joints)
                {
                    Gizmos.DrawWireSphere(vector, 0.03f);
                }
            }
            Gizmos.color = Color.yellow;
            foreach (Vector3 vector2 in this.positions)
            {
                Gizmos.DrawWireSphere(vector2, 0.03f);
            }
        }

        /// <summary>
        /// Stops dropping without finishing. It restores the material and physics, then builds
        /// without the end anchor at step 0.1.
        /// </summary>
        public void PauseMakeRope()
        {
            if (this._dropBox)
            {
                SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance.DontAllowSave(false, "Rope");
                this._dropBox = false;
                this._EndRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(false);
                this.Rope.material = this._usedMaterial;
                this.TurnPhysics(true);
                this.CreateRope(false, 0.1f);
                if (!this.IsDynamic)
                {
                    // Searches from the back for the last grounded marker and parks the end anchor
                    // there. The anchor faces the previous marker, or the start anchor when only
                    // marker 0 is grounded, and is turned 180 degrees for InvertZ.
                    for (int i = this.RopeGameObjectsCount() - 1; i >= 0; i--)
                    {
                        if (this.RopeGameObjectsGet(i).GetComponent<RopeDropCube>().isOnGround)
                        {
                            this._EndRope.transform.position = this.RopeGameObjectsPosition(i);
                            if (i == 0)
                            {
                                this._EndRope.transform.LookAt(this._StartRope.transform);
                            }
                            else
                            {
                                this._EndRope.transform.LookAt(this.RopeGameObjectsPosition(i - 1));
                            }
                            if (this.InvertZ)
                            {
                                this._EndRope.transform.Rotate(0f, 180f, 0f);
                            }
                            break;
                        }
                    }
                    this._EndRope.GetComponent<Rigidbody>().isKinematic = true;
                }
            }
            // The joint and the prompt are cleared even when drop mode was already off.
            this.RemoveJoint();
            Singleton<HUD>.Instance.SetPrompt2(false, string.Empty, null);
        }

        /// <summary>
        /// Removes the last marker from the list but does not destroy it; Update does that. If
        /// fewer than three markers remain, for example 3 becoming 2, the rest are destroyed and
        /// the rope is disconnected from its RopeTrommel.
        /// </summary>
        public void PickedUpLastPoint()
        {
            if (this.RopeGameObjectsCount() > 0)
            {
                this.RopeGameObjectsRemoveAt(this.RopeGameObjectsCount() - 1);
            }
            this._currentTime = 0f;
            if (this.RopeGameObjectsCount() < 3)
            {
                base.GetComponent<RopeType2>().RopeTrommel.Detach();
                base.GetComponent<RopeType2>().OneSideConnected = false;
                this.TurnPhysics(false);
                Singleton<HUD>.Instance.SetPrompt2(false, string.Empty, null);
                this.RopeGameObjectsClear();
            }
            this.CreateRope(false, 1f);
        }

        private void PrepareData(bool inverse)
        {
            if (inverse)
            {
                this._StartRope = this.EndRope;
                this._EndRope = this.StartRope;
            }
            else
            {
                this._StartRope = this.StartRope;
                this._EndRope = this.EndRope;
            }
            this._usedMaterial = this.Rope.material;
        }

        /// <summary>
        /// Runs backwards so that each RemoveAt leaves the lower indices unchanged.
        /// </summary>
        protected virtual void RopeGameObjectsClear()
        {
            for (int i = this.RopeGameobjects.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(this.RopeGameobjects[i]);
                this.RopeGameobjects.RemoveAt(i);
            }
        }

        protected virtual int RopeGameObjectsCount()
        {
            return this.RopeGameobjects.Count;
        }

        protected virtual GameObject RopeGameObjectsGet(int i)
        {
            return this.RopeGameobjects[i];
        }

        protected virtual Vector3 RopeGameObjectsPosition(int i)
        {
            return this.RopeGameobjects[i].transform.position;
        }

        protected virtual void RopeGameObjectsRemoveAt(int i)
        {
            this.RopeGameobjects.RemoveAt(i);
        }

        /// <summary>
        /// RespawnAsTrommel is true when neither anchor is attached. The marker and anchor keys are
        /// written only when markers exist. IsInverse is true when the working start is EndRope.
        /// Joints come after their count, one key each, so three joints give RopeJoint0 to
        /// RopeJoint2.
        /// </summary>
        public virtual List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> list = new List<SaveSystem.XmlKey>();
            list.Add(new SaveSystem.XmlKey("RopeTrommelPosition", this._myRopetype.RopeTrommel.transform.position));
            list.Add(new SaveSystem.XmlKey("RespawnAsTrommel", (!this.EndRope.GetComponent<Holdable>().IsAttached() && !this.StartRope.GetComponent<Holdable>().IsAttached())));
            if (this.RopeGameObjectsCount() > 0)
            {
                SaveSystem.XmlGameObject[] objArray = new SaveSystem.XmlGameObject[this.RopeGameObjectsCount()];
                for (int i = 0; i < objArray.Length; i++)
                {
                    objArray[i] = new SaveSystem.XmlGameObject(this.RopeGameobjects[i]);
                    objArray[i].Serialize();
                }
                list.Add(new SaveSystem.XmlKey("RopeObjects", (SaveSystem.XmlBase[]) objArray));
                list.Add(new SaveSystem.XmlKey("OneSideConnected", this._myRopetype.OneSideConnected));
                list.Add(SaveSystem.XmlKey.SerializeGameObject("StartRope", this.StartRope));
                list.Add(new SaveSystem.XmlKey("isStatrAttached", this._StartRope.GetComponent<Holdable>().IsAttached()));
                list.Add(SaveSystem.XmlKey.SerializeGameObject("EndRope", this.EndRope));
                list.Add(new SaveSystem.XmlKey("isEndAttached", this._EndRope.GetComponent<Holdable>().IsAttached()));
                list.Add(new SaveSystem.XmlKey("_lastRopeCreate", this._lastRopeCreate));
                list.Add(new SaveSystem.XmlKey("IsInverse", this._StartRope != this.StartRope));
            }
            list.Add(new SaveSystem.XmlKey("Rope.joints.Count", this.Rope.joints.Count));
            for (int j = 0; j < this.Rope.joints.Count; j++)
            {
                list.Add(new SaveSystem.XmlKey("RopeJoint" + j.ToString(), this.Rope.joints[j]));
            }
            return list;
        }

        public void AfterDeserialize()
        {
        }

        /// <summary>
        /// The new marker goes under RopePointsParent at the end of the list, and the rope is
        /// rebuilt with step 1, meaning control points only.
        /// </summary>
        protected virtual void SpawnSphere(Vector3 position, Vector3 dropDirection)
        {
            GameObject obj2 = UnityEngine.Object.Instantiate<GameObject>(this.BoxPrefab, position, Quaternion.identity);
            obj2.transform.SetParent(this.RopePointsParent.transform);
            obj2.GetComponent<RopeDropCube>().OnDropDirection = dropDirection;
            this.RopeGameobjects.Add(obj2);
            this.CreateRope(false, 1f);
        }

        public void StartMakeRope(bool inverse)
        {
            if (inverse)
            {
                this._StartRope = this.EndRope;
                this._EndRope = this.StartRope;
            }
            else
            {
                this._StartRope = this.StartRope;
                this._EndRope = this.EndRope;
            }
            this._currentTime = 0f;
            this._dropBox = true;
            SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance.DontAllowSave(true, "Rope");
            this._usedMaterial = this.Rope.material;
            this.Rope.material = this.OutlineMaterial;
            this.Rope.ClearJoints();
            // The i-- after RemoveAt keeps the index at 0, so every marker is destroyed.
            for (int i = 0; i < this.RopeGameObjectsCount(); i++)
            {
                UnityEngine.Object.Destroy(this.RopeGameObjectsGet(i));
                this.RopeGameObjectsRemoveAt(i);
                i--;
            }
            base.GetComponent<RopeType2>().startRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(true);
            base.GetComponent<RopeType2>().endRope.GetComponent<RopeConnectableType2>().RopeShort.SetActive(true);
            if (this.Rope.tubeRenderer != null)
            {
                this.Rope.tubeRenderer.gameObject.SetActive(true);
            }
            // The first marker sits 0.25 along the start anchor's forward axis and 0.2 below its
            // up axis, with the signs flipped by InvertZ and InvertY. Its drop direction is the
            // player's facing.
            this.SpawnSphere(((this._StartRope.transform.position + ((this._StartRope.transform.forward * 0.25f) * ((float) (this.InvertZ ? -1 : 1)))) - ((this._StartRope.transform.up * 0.2f) * ((float) (this.InvertY ? -1 : 1)))), Singleton<Player>.Instance.transform.forward);
            this.TurnPhysics(false);
        }

        /// <summary>
        /// Uniform Catmull-Rom spline between p1 and p2, with p0 and p3 as guides. t = 0 gives p1
        /// and t = 1 gives p2; at t = 1 the p0, p1 and p3 weights sum to zero and p2's to one.
        /// </summary>
        public static Vector3 ReturnCatmullRom(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            Vector3 vector = 0.5f * (2f * p1);
            Vector3 vector2 = 0.5f * (p2 - p0);
            Vector3 vector3 = 0.5f * (((((2f * p0) - (5f * p1)) + (4f * p2)) - p3));
            Vector3 vector4 = 0.5f * (((-p0 + (3f * p1)) - (3f * p2)) + p3);
            Vector3 vector5 = vector + (vector2 * t) + ((vector3 * t) * t) + (((vector4 * t) * t) * t);
            return vector5;
        }

        private void RemoveJoint()
        {
            if (this.LastJoint)
            {
                UnityEngine.Object.Destroy(this.LastJoint);
                this.LastJoint = null;
            }
        }

        protected virtual void StartFoldRope()
        {
        }

        protected virtual void StopFoldRope()
        {
        }

        /// <summary>
        /// Virtual with an empty body here, like the fold hooks above.
        /// </summary>
        protected virtual void TurnPhysics(bool IsOn)
        {
        }

        protected virtual void Update()
        {
            if (this._dropBox)
            {
                Singleton<HUD>.Instance.SetPrompt2(true, "ToolAction2", new LocalizationKey("CONTROLS_ROPE_COIL"));
                bool flag = false;
                float num = 0.1f;
                this.distance = 10f;
                if (this.RopeGameObjectsCount() > 1)
                {
                    // num is the old distance to the last marker minus the new one. The flag is
                    // true when the player is not getting closer: for example, going from 1.2 to
                    // 1.5 gives num -0.3 and the flag is true.
                    flag = ((Vector3.Distance(this._lastPlayerPosition, this.RopeGameObjectsPosition(this.RopeGameObjectsCount() - 1)) - Vector3.Distance(Singleton<Player>.Instance.transform.position, this.RopeGameObjectsPosition(this.RopeGameObjectsCount() - 1))) <= 0f);
                    num = Vector3.Distance(this._lastPlayerPosition, this.RopeGameObjectsPosition(this.RopeGameObjectsCount() - 1)) - Vector3.Distance(Singleton<Player>.Instance.transform.position, this.RopeGameObjectsPosition(this.RopeGameObjectsCount() - 1));
                    this.distance = Vector3.Distance(Singleton<Player>.Instance.transform.position, this.RopeGameObjectsPosition(this.RopeGameObjectsCount() - 1));
                }
                // A change under 0.00001 counts as standing still and leaves the timer alone. With
                // fewer than two markers, num stays 0.1, so the timer grows.
                if (Mathf.Abs(num) < 0.00001f)
                {
                    flag = false;
                }
                else if (flag || (this.RopeGameObjectsCount() < 2))
                {
                    this._currentTime += Time.deltaTime * Vector3.Distance(Vector3.zero, Singleton<Player>.Instance.GetComponent<Rigidbody>().velocity);
                }
                else
                {
                    this._currentTime -= Time.deltaTime * Vector3.Distance(Vector3.zero, Singleton<Player>.Instance.GetComponent<Rigidbody>().velocity);
                }
                // Pressing, releasing or holding ToolAction2 goes to the fold hooks and blocks
                // spawning and pick-up for that frame.
                if (InputManager.GetButtonDown("ToolAction2"))
                {
                    this.StartFoldRope();
                }
                else if (InputManager.GetButtonUp("ToolAction2"))
                {
                    this.StopFoldRope();
                }
                else if (InputManager.GetButton("ToolAction2"))
                {
                    this.FoldRope();
                }
                else if ((this.RopeGameObjectsCount() <= 1) || ((this.distance > dropDistance) && (Singleton<Player>.Instance.GetComponent<Rigidbody>().velocity.magnitude > 0.01f)))
                {
                    // At MaxObjects no marker is spawned. Walking past 1.5 times dropDistance,
                    // which is 2.4 by default, makes the gravity gun drop its object.
                    if (this.RopeGameObjectsCount() >= this.MaxObjects)
                    {
                        if (this.distance > (dropDistance * 1.5f))
                        {
                            Singleton<GravityGun>.Instance.DropObject(false);
                        }
                    }
                    else
                    {
                        this._currentTime = 0f;
                        // Placed behind the player by a fifth of the horizontal velocity, so
                        // moving at (5, 0, 0) drops the marker 1 unit back.
                        this.SpawnSphere((Singleton<Player>.Instance.gameObject.transform.position - new Vector3(Singleton<Player>.Instance.GetComponent<Rigidbody>().velocity.x, 0f, Singleton<Player>.Instance.GetComponent<Rigidbody>().velocity.z) * 0.2f), Singleton<Player>.Instance.transform.forward);
                    }
                }
                else if (((this.RopeGameObjectsCount() > 1) && this.RopeGameObjectsGet(this.RopeGameObjectsCount() - 1).GetComponent<RopeDropCube>().CollideWithPlayer) && InputManager.GetButton("Action_2"))
                {
                    RopeDropCube component = this.RopeGameObjectsGet(this.RopeGameObjectsCount() - 1).GetComponent<RopeDropCube>();
                    this.PickedUpLastPoint();
                    // The marker leaves the list first, and its ground flag and collider are
                    // cleared before it is destroyed so the collider refresh skips it.
                    component.isOnGround = false;
                    component.MyCollider.enabled = false;
                    UnityEngine.Object.Destroy(component.gameObject);
                    this.UpdateColliders();
                }
                // Stored after all checks, so the next frame measures movement against this
                // frame's position.
                this._lastPlayerPosition = Singleton<Player>.Instance.transform.position;
            }
        }

        public virtual void UpdateColliders()
        {
            // Among grounded markers not touching the player, only the last one keeps its
            // colliders enabled. Markers that are not grounded, or that touch the player, keep
            // their current collider state.
            for (int i = 0; i < this.RopeGameObjectsCount(); i++)
            {
                if (this.RopeGameObjectsGet(i).GetComponent<RopeDropCube>().isOnGround && !this.RopeGameObjectsGet(i).GetComponent<RopeDropCube>().CollideWithPlayer)
                {
                    Collider[] components = this.RopeGameObjectsGet(i).GetComponents<Collider>();
                    foreach (Collider collider in components)
                    {
                        collider.enabled = i == (this.RopeGameObjectsCount() - 1);
                    }
                }
            }
        }
    }
}
