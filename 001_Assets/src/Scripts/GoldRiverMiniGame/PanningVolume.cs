/*
 * Simulates one panned particle, either plain material or gold with a dirt shell, as a rigidbody
 * pushed by the water volumes it overlaps. Start sizes the particle and derives its mass from its
 * volume and a density. Trigger callbacks keep a list of the PanningWater volumes the particle is
 * inside, and FixedUpdate turns their velocities into force or direct movement. While a
 * dirt-coated particle moves in water, its shell shrinks, then its material blends to gold and the
 * particle becomes plain gold. Leaving every water starts a ten-second countdown to
 * self-destruction, and Serialize writes the state as XmlKey pairs.
 */
using SaveSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class PanningVolume : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// Density factors that Start multiplies by Volume to get the rigidbody mass; the gold
        /// factor is ten times the other.
        /// </summary>
        private float gestoscZiemi = 1900f;
        private float gestoscZlota = 19000f;

        public bool IsGold;
        public bool IsDirtGold;
        public float Volume;
        public GameObject WaterObject;
        public float GoldVolume;
        public float GroundVolume;
        public OutlineData Outline;
        public Rigidbody MyRigidbody;


        /// <summary>
        /// When true, trigger callbacks ignore water and the DestroySelf countdown does not destroy
        /// the object.
        /// </summary>
        public bool InBootle = false;
        public bool DestroyOnDisable;


        protected Collider _dirtCollider;
        protected Collider _myCollider;
        protected Transform _dirtTransform;
        protected Material _dirtMaterial;
        protected Material _mySMaterial;
        protected Material _myMaterial;
        protected Renderer _myRenderer;

        /// <summary>
        /// Set in Awake for dirt gold; stays true while the dirt shell is still shrinking.
        /// </summary>
        protected bool _inDirt = false;
        /// <summary>
        /// Blend fraction from the dirt material (0) to the particle's own material (1); it only
        /// advances after the shell is hidden.
        /// </summary>
        protected float _materialScale;

        private Vector3 _LastMyPosition = Vector3.zero;

        private bool _skipStart = false;

        /// <summary>
        /// For dirt gold, the first child is taken as the dirt shell, and its shared material is
        /// the starting point of the later colour blend.
        /// </summary>
        void Awake()
        {

            MyRigidbody = GetComponent<Rigidbody>();
            _myCollider = GetComponent<Collider>();
            if (IsDirtGold)
            {
                _dirtTransform = transform.GetChild(0);
                _dirtCollider = _dirtTransform.GetComponent<Collider>();
                _dirtMaterial = _dirtTransform.GetComponent<Renderer>().sharedMaterial;
                _inDirt = true;
            }
            _mySMaterial = GetComponent<Renderer>().sharedMaterial;
            _myRenderer = GetComponent<Renderer>();

            if (Outline == null)
            {
                // Adds an outline component pointing at this object when none was assigned.
                Outline = gameObject.AddComponent<OutlineData>();
                Outline.OutlinedMesh = gameObject;
            }
        }

        void OnDisable()
        {
            if (DestroyOnDisable)
            {
                Destroy(gameObject);
            }
        }

        void Start()
        {
            if (_skipStart)
            {
                return;
            }
            if (IsDirtGold)
            {

                // GoldVolume maps linearly into a size from 0.015 to 0.025: GoldVolume 1 gives 0.5
                // and a size of 0.02, and values above 2 clamp to 0.025.
                float constant = Mathf.InverseLerp(0f, 2f, GoldVolume);
                float size = Mathf.Lerp(0.015f, 0.025f, constant);
                transform.localScale = new Vector3(size, size, size);
            }
            else
            {
                // The same random offset goes on every axis, so the prefab's scale stays uniform
                // if it was uniform.
                float addSize = UnityEngine.Random.Range(-_SizeDiff, _SizeDiff);
                transform.localScale += new UnityEngine.Vector3(addSize, addSize, addSize);
            }
            // Volume grows with the cube of the x scale: a scale of 0.02 gives about 3.35e-5.
            Volume = (4.1887903F * Mathf.Pow(transform.localScale.x, 3));

            // For a dirt particle with IsGold false, the mass becomes Volume times both densities
            // added together.
            float rigidBodyVolue = Volume * (IsGold ? gestoscZlota : gestoscZiemi);
            if (IsDirtGold)
            {
                rigidBodyVolue += (Volume * gestoscZlota);
            }
            MyRigidbody.mass = rigidBodyVolue;
        }

        public float _SizeDiff = 0.02f;

        public static float WaterDrag = 1.0f;
        public List<PanningWater> _PanningWater = new List<PanningWater>();
        public bool MovingInWater = false;
        public bool Moving = false;

        public virtual void FixedUpdate()
        {
            if (MyRigidbody == null)
            {
                return;
            }
            Vector3 force = Vector3.zero;
            // Reset each step and set again only when a dirt particle sees non-zero water
            // velocity.
            MovingInWater = false;
            for (int i = 0; i < _PanningWater.Count; i++)
            {
                // If any overlapped water is outside the panning system, the whole step is skipped
                // and no force is applied.
                if (!_PanningWater[i].IsInPanningSystem())
                {
                    return;
                }

                if (_PanningWater[i].IsInWater())
                {
                    // Velocity is divided by the fixed step, which treats it as a per-step
                    // displacement converted to a per-second rate.
                    Vector3 velocity = _PanningWater[i].Velocity / Time.fixedDeltaTime;
                    Vector3 velocity2 = velocity;
                    // Forces from all overlapped waters add up, and larger particles get
                    // proportionally more.
                    force += 18.849556F * transform.localScale.x * velocity2 * 0.3f;

                    if (_PanningWater[i].IsInWater())
                    {
                        if (IsDirtGold && velocity2.sqrMagnitude > 0)
                        {
                            MovingInWater = true;

                            if (_inDirt)
                            {
                                float scale = _dirtTransform.localScale.x;
                                // The shell shrinks toward 0.8 at 0.1 per second for each water
                                // the particle is in; from SetDirt's maximum of 1.8 that takes 10
                                // seconds in one water.
                                scale = Mathf.MoveTowards(scale, 0.8f, Time.deltaTime * 0.1f);
                                _dirtTransform.localScale = new Vector3(scale, scale, scale);
                                // Exact comparison works because MoveTowards returns the target
                                // itself once it is reached.
                                if (scale == 0.8f)
                                {
                                    _inDirt = false;
                                    _dirtTransform.GetComponent<Renderer>().enabled = false;
                                }
                            }
                            else
                            {
                                // The blend also advances at 0.1 per second, so it takes 10
                                // seconds from 0 to 1.
                                _materialScale = Mathf.MoveTowards(_materialScale, 1, Time.deltaTime * 0.1f);
                                if (_materialScale == 1)
                                {
                                    _myRenderer.material = _mySMaterial;
                                    ChangeToGolden();
                                }
                                else
                                {
                                    // Accessing the material property gives the renderer its own
                                    // material instance; after the lerp, _VTInfoBlock is copied
                                    // back from the particle's own material, so that vector is not
                                    // a blend of the two.
                                    _myRenderer.material.Lerp(_dirtMaterial, _mySMaterial, _materialScale);
                                    _myRenderer.material.SetVector("_VTInfoBlock", _mySMaterial.GetVector("_VTInfoBlock"));
                                }
                            }
                        }
                    }
                }
            }

            // With several waters, a strong force, or any non-gold particle, gets a weakened push.
            // Gold under a force of 0.05 or less is instead moved directly by the first water's
            // Velocity, reduced by drag when drag is positive.
            if (_PanningWater.Count > 1)
            {
                if (force.magnitude > 0.05f || !IsGold)
                {
                    MyRigidbody.AddForce(force * 0.2f);
                }
                else
                {
                    for (int i = 0; i < _PanningWater.Count; i++)
                    {
                        if (MyRigidbody.drag > 0)
                        {
                            MyRigidbody.MovePosition(transform.position + _PanningWater[0].Velocity/ MyRigidbody.drag);
                        }
                        else
                        {
                            MyRigidbody.MovePosition(transform.position + _PanningWater[0].Velocity);
                        }
                    }
                }
            }
            else if (_PanningWater.Count > 0)
            {
                // Scaling by mass cancels the mass in the resulting acceleration, so light and
                // heavy particles accelerate alike in a single water.
                MyRigidbody.AddForce(force * 60 * MyRigidbody.mass);
            }
        }

        /// <summary>
        /// Grows the dirt shell by 0.1 per unit of howDirty and keeps it between 0.81 and 1.8; for
        /// example, 1.0 with howDirty 2 becomes 1.2. Once ChangeToGolden has run, this does
        /// nothing.
        /// </summary>
        internal void SetDirt(float howDirty)
        {
            if (IsDirtGold)
            {
                float scale = _dirtTransform.localScale.x + howDirty * 0.1f;
                scale = Mathf.Clamp(scale, 0.81f, 1.8f);
                _dirtTransform.localScale = new Vector3(scale, scale, scale);
            }
        }

        /// <summary>
        /// Removes the dirt child and turns the particle into plain gold. Its own collider is
        /// re-enabled only if the body is not kinematic.
        /// </summary>
        protected void ChangeToGolden()
        {
            Destroy(_dirtTransform.gameObject);
            if (MyRigidbody.isKinematic != true)
            {
                this.GetComponent<Collider>().enabled = true;
            }
            IsDirtGold = false;
            IsGold = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            PanningWater water = other.GetComponent<PanningWater>();

            // Only objects on the Water layer with a PanningWater count, and a water whose mesh
            // renderer is disabled is ignored. Each water is listed once.
            if (!InBootle && other.gameObject.layer == LayerMask.NameToLayer("Water") && water != null)
            {
                if (water.WaterMesh == null || water.WaterMesh.enabled == true)
                {
                    
                    if (_PanningWater.IndexOf(water) == -1)
                    {
                        _PanningWater.Add(water);
                        // Entering any water cancels a pending DestroySelf countdown.
                        StopAllCoroutines();
                        ToDestroy = false;
                    }
                }
            }
        }
        public bool ToDestroy = false;
        private void OnTriggerExit(Collider other)
        {
            PanningWater water = other.GetComponent<PanningWater>();

            // Leaving a listed water also removes the particle from that water's pan list. Once no
            // water remains, the self-destruct countdown starts.
            if (!InBootle && other.gameObject.layer == LayerMask.NameToLayer("Water") && water != null && _PanningWater.IndexOf(other.GetComponent<PanningWater>()) != -1)
            {
                _PanningWater.Remove(water);
                if (water.MyGoldPan != null && water.MyGoldPan._CreatedObjects != null && water.MyGoldPan._CreatedObjects.Contains(this))
                {
                    water.MyGoldPan._CreatedObjects.Remove(this);
                }
                if (_PanningWater.Count == 0)
                {
                    StartCoroutine(DestroySelf());
                }
            }
        }

        /// <summary>
        /// InBootle is checked again after the wait, so a particle bottled during the countdown
        /// survives.
        /// </summary>
        private IEnumerator DestroySelf()
        {
            ToDestroy = true;
            yield return new WaitForSeconds(10);
            if (!InBootle)
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Disables the shell collider for dirt gold, otherwise the SphereCollider. With the
        /// default argument, the body also becomes non-kinematic.
        /// </summary>
        public void DestroyCollider(bool setRigibodyToKinematic = false)
        {
            if (IsDirtGold)
            {
                _dirtCollider.enabled = false;
            }
            else
            {
                this.GetComponent<SphereCollider>().enabled = false;
            }
            MyRigidbody.isKinematic = setRigibodyToKinematic;
        }

        /// <summary>
        /// Mirror of DestroyCollider: re-enables the same collider and sets kinematic from the
        /// argument.
        /// </summary>
        public void AddCollider(bool setRigibodyToKinematic = false)
        {
            if (IsDirtGold)
            {
                _dirtCollider.enabled = true;
            }
            else
            {
                this.GetComponent<SphereCollider>().enabled = true;
            }
            MyRigidbody.isKinematic = setRigibodyToKinematic;
        }

        public bool IsInWater(PanningWater water)
        {
            return _PanningWater.Contains(water);
        }

        public bool IsInAnyWater()
        {
            return _PanningWater.Count > 0;
        }

        private void OnDrawGizmos()
        {
            int count = 0;
            for (int i = 0; i < _PanningWater.Count; i++)
            {
                if (_PanningWater[i].IsInWater())
                {
                    count++;
                }
            }
            if (count > 0)
            {
                // The sphere is white when the particle is in one active water and fully red at
                // five.
                Gizmos.color = Color.Lerp(Color.white, Color.red, (count - 1) / 4f);
                Gizmos.DrawWireSphere(transform.position, transform.lossyScale.x);
            }
        }


        /// <summary>
        /// The shell's collider state and scale are written only while the particle is still dirt
        /// gold.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            var xmlKeys = new List<XmlKey>();
            xmlKeys.Add(new XmlKey("IsGold", IsGold));
            xmlKeys.Add(new XmlKey("IsDirtGold", IsDirtGold));
            xmlKeys.Add(new XmlKey("Volume", Volume));
            xmlKeys.Add(new XmlKey("GoldVolume", GoldVolume));
            xmlKeys.Add(new XmlKey("ToDestroy", ToDestroy));
            xmlKeys.Add(new XmlKey("_LastMyPosition", _LastMyPosition));
            xmlKeys.Add(new XmlKey("_inDirt", _inDirt));
            xmlKeys.Add(new XmlKey("_materialScale", _materialScale));
            xmlKeys.Add(new XmlKey("ColliderEnabled", _myCollider.enabled));
            if (IsDirtGold)
            {
                xmlKeys.Add(new XmlKey("_dirtCollider.enabled", _dirtCollider.enabled));
                xmlKeys.Add(new XmlKey("_dirtTransform.localScale", _dirtTransform.localScale));
            }




            return xmlKeys;
        }
        public void AfterDeserialize()
        {
        }
    }
}
