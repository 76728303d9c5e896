/*
 * Keeps a pool of dirt, gold and magnetite that grows when VirtualVolumeDirt objects enter the
 * CatchGround trigger and that ConveyorElevator buckets draw down at ThrowIn points. Start
 * subscribes OnGroundCatch, which moves each volume's contents into the pool and destroys the
 * volume. Update reflects that state: it raises the dirt plane with Dirt, and while MyPower has
 * power it scrolls the belt texture, spins the rolls, and starts the engine sound and particles,
 * then updates FillIndicator. Serialize stores the three totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using FMODUnity;
using SaveSystem;
using UnityEngine;

namespace GoldDigger
{
    [BalanceSheet]
    public partial class ConveyorGround : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// Limit at or above which OnGroundCatch turns away new volumes, and the value
        /// FillIndicator shows as full.
        /// </summary>
        [BalanceSheetAttribute] public float MaxDirt = 40f;

        [BalanceSheetPropertyDrawerKey, System.Xml.Serialization.XmlIgnore]
        public string MaxDirtPropertyDrawerKey;
        
        public ContactForwarder CatchGround;
        public float Dirt;
        public float Gold;
        public float Magnetite;
        public GameObject DirtPlane;

        public PowerConsumer MyPower;

        public float Speed = 1f;

        public Material BeltMaterial;

        public float RollSpeed = 1f;

        public List<Transform> Rolls;

        public List<StudioEventEmitter> EngineEmmiters;

        public bool EngineSoundPlayed;

        public bool DirtInSoundPlayed;
        public StudioEventEmitter DirtInSound;

        public List<PlanePoints> DirtPoints = new List<PlanePoints>();

        [System.Serializable]
        public class PlanePoints
        {
            public Transform MyPoint;
            public Transform Start;
            public Transform End;

            /// <summary>
            /// pct 0 puts MyPoint at Start and pct 1 puts it at End.
            /// </summary>
            public void UpdatePlane(float pct)
            {
                MyPoint.transform.position = Vector3.Lerp(Start.position, End.position, pct);
            }
        }
        
        public List<ParticleSystem> Particles;

        public Indicator FillIndicator;
        
        public void Start()
        {
            CatchGround.TriggerEnterEvent += OnGroundCatch;
        }

        private Coroutine ShakerInCorutine;
        
        public void Update()
        {
            if (Dirt > 0)
            {
                DirtPlane.SetActive(true);
                foreach (PlanePoints item in DirtPoints)
                {
                    // Plane height follows Dirt from 0 to 35 separately from MaxDirt, clamped by
                    // InverseLerp: Dirt 17.5 gives 0.5, and any Dirt of 35 or more gives 1.
                    item.UpdatePlane(Mathf.InverseLerp(0, 35f, Dirt));
                }
            }
            else
            {
                DirtPlane.SetActive(false);
            }

            if (MyPower.HavePower)
            {
                BeltMaterial.mainTextureOffset +=
                    new Vector2(0, 1) * Time.deltaTime * -Speed;

                // Adding Vector2.up once the offset reaches -1 keeps the offset from growing
                // without bound.
                if (BeltMaterial.mainTextureOffset.y <= -1f)
                {
                    BeltMaterial.mainTextureOffset += Vector2.up;
                }

                foreach (Transform roll in Rolls)
                {
                    roll.transform.Rotate(Vector3.right * RollSpeed * Time.deltaTime, Space.Self);
                }

                if (!EngineSoundPlayed)
                {
                    EngineSoundPlayed = true;
                    foreach (StudioEventEmitter studioEventEmitter in EngineEmmiters)
                    {
                        studioEventEmitter.SetParameter("Release", 0);
                        studioEventEmitter.Play();
                    }
                }

                if (Dirt > 0)
                {
                    foreach (ParticleSystem system in Particles)
                    {
                        if (!system.isPlaying)
                        {
                            system.Play();
                        }
                    }
                }
            }
            else
            {
                if (EngineSoundPlayed)
                {
                    EngineSoundPlayed = false;
                    foreach (StudioEventEmitter studioEventEmitter in EngineEmmiters)
                    {
                        studioEventEmitter.SetParameter("Release", 1);
                    }
                }
            }

            // Particles stop when the pool is empty or power is off; the block above starts them
            // only when both conditions hold.
            if (Dirt == 0 || !MyPower.HavePower)
            {
                foreach (ParticleSystem system in Particles)
                {
                    if (system.isPlaying)
                    {
                        system.Stop();
                    }
                }
            }
            
            
            if(FillIndicator)
            {
                FillIndicator.SetState(Indicator.State.Green);
                FillIndicator.SetPerc(Dirt / MaxDirt);
            }
        }

        void OnGroundCatch(Collider collider)
        {
            VirtualVolumeDirt virtualVolumeDirt = collider.gameObject.GetComponent<VirtualVolumeDirt>();
            // The limit is checked before adding, so a volume is accepted whenever Dirt is below
            // MaxDirt: at Dirt 39 and MaxDirt 40, a volume of 5 brings Dirt to 44. A volume that
            // is turned away is left in the scene.
            if (virtualVolumeDirt && Dirt < MaxDirt)
            {
                Dirt += virtualVolumeDirt.DirtVolume;
                
                Gold += virtualVolumeDirt.Gold;

                Magnetite += virtualVolumeDirt.Magnetite;

                // The volume is zeroed before Destroy, which takes effect only at the end of the
                // frame, so a second trigger event for it in the meantime adds nothing.
                virtualVolumeDirt.DirtVolume = 0f;
                
                virtualVolumeDirt.Gold = 0f;
                
                virtualVolumeDirt.Magnetite = 0f;
                

                Destroy(virtualVolumeDirt.gameObject);

                if (!DirtInSoundPlayed)
                {
                    DirtInSound.SetParameter("Release", 0);
                    DirtInSound.Play();
                    DirtInSoundPlayed = true;
                }
                
                    // Each caught volume restarts the half-second timer, so the dirt-in sound
                    // keeps playing through a steady stream and is released 0.5 s after the last
                    // volume.
                    if (ShakerInCorutine != null)
                        StopCoroutine(ShakerInCorutine);
                    ShakerInCorutine = StartCoroutine(DirtInCorutine());
            }
        }
        
        IEnumerator DirtInCorutine()
        {
            yield return new WaitForSeconds(0.5f);
            DirtInSound.SetParameter("Release", 1);
            DirtInSoundPlayed = false;
        }

        /// <summary>
        /// Uses fixed keys with no suffix, unlike the elevator's per-bucket keys.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            var data = new List<XmlKey>();
            data.Add(new XmlKey("Dirt", Dirt));
            data.Add(new XmlKey("Gold", Gold));
            data.Add(new XmlKey("Magnetite", Magnetite));

            return data;
        }

        public void AfterDeserialize()
        {
        }
    }
}
