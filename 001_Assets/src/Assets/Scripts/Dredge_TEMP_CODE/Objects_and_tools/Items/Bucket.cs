/*
 * Tracks what a carried bucket holds as separate water, mud and magnetite volumes plus an amount
 * of gold, capped by MaxVolume, and keeps its visuals and physics in step with those numbers.
 * Material comes in through FillBucket, called by dirt pickups touching the bucket, by
 * PlayFillInWaterAnim or by other callers. It leaves through FillOut, whose coroutine hands the
 * contents to whichever processing device component the target carries. Every change to the
 * volumes is followed by UpdatePlaneAndMass, which reshapes the surface mesh points, tints the
 * surface material and sets the rigidbody mass from the fill level. Start must run first, since it
 * records the surface points' rest positions and finds the rigidbody that UpdatePlaneAndMass
 * writes to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System;

namespace GoldDigger
{

    //BUCKET WITH DIRT//
    [BalanceSheet]
    public class Bucket : Holdable
    {
        /// <summary>
        /// Chooses which volume FillBucket adds to; gold is carried alongside any of them.
        /// </summary>
        public enum MaterialInBucketType
        {
            Ground,
            GroundWithMagnetite,
            ClearWater
        }

        [BalanceSheetPropertyDrawerKey]
        [XmlIgnore]
        public string MaxVolumePropertyDrawerKey;

        //amount of gold
        public float Gold;
        /// <summary>
        /// Capacity shared by all three volumes; FillBucket adds only up to it, and FillPct and the
        /// rigidbody mass scale against it.
        /// </summary>
        [BalanceSheetAttribute]
        public float MaxVolume = 15;
        public float WaterVolume;
        public float MudVolume;
        public float MagnetiteVolume;

        public List<Transform> WaterPoints;
        public GameObject WaterMesh;
        public List<Transform> MossAnimPoints;
        /// <summary>
        /// Small sideways shift, scaled by FillPct, applied to surface points 1 to 4 so the surface
        /// spreads as it rises.
        /// </summary>
        float _coneDiff = 0.01f;
        /// <summary>
        /// Offset into the Perlin noise that shapes the surface; it is re-rolled in Start and after
        /// each pour so each fill gets a different wave pattern.
        /// </summary>
        public float Seed = 100;

        SkinnedMeshRenderer _renderer;
        Rigidbody _myRigidbody;

        public ParticleSystem ThrowWaterParticlesDirt;
        public ParticleSystem ThrowWaterParticlesWater;
        public ParticleSystem MinersMossParticle;
        public Transform ThrowWaterParticlesRoot;
        public Animator MyAnimator;
        public Renderer PlaneRenderer;
        WaterConsumer _WaterFillIn;
        public ShovelToolHolder ShovelHolder;
        /// <summary>
        /// Rest local positions of WaterPoints, captured once in Start; UpdatePlaneAndMass offsets
        /// points 1 to 4 from these rather than from their current positions, so repeated updates
        /// do not drift.
        /// </summary>
        List<Vector3> _startWaterPositions = new List<Vector3>();
        public FMODUnity.StudioEventEmitter WaterOut;
        public FMODUnity.StudioEventEmitter WaterFill;
        public FMODUnity.StudioEventEmitter DirtOutSound;

        public TextMesh TextCheat;

        /// <summary>
        /// Fill level from 0 to 1, clamped so an overfilled sum still reads as full. Example: 6 mud
        /// plus 3 water in a 15-capacity bucket gives 0.6.
        /// </summary>
        public float FillPct
        {
            get { return Mathf.Clamp01((WaterVolume + MudVolume + MagnetiteVolume) / MaxVolume); }
        }

        /// <summary>
        /// Unclamped sum of the three volumes; gold adds no volume.
        /// </summary>
        public float CurrentVolume
        {
            get { return WaterVolume + MudVolume + MagnetiteVolume; }
        }

        /// <summary>
        /// Order matters: rest positions are recorded before UpdatePlaneAndMass moves the points,
        /// the rigidbody is found before its mass is set, and the surface material is copied so
        /// tinting this bucket leaves other renderers sharing that material unchanged.
        /// </summary>
        void Start()
        {
            Seed = UnityEngine.Random.Range(0f, 100000f);

            foreach (Transform tr in WaterPoints)
            {
                _startWaterPositions.Add(tr.transform.localPosition);
            }

            _renderer = GetComponentInChildren<SkinnedMeshRenderer>();
            _myRigidbody = GetComponentInParent<Rigidbody>();
            PlaneRenderer.material = new Material(PlaneRenderer.material);
            UpdatePlaneAndMass();

            _WaterFillIn = GetComponent<WaterConsumer>();
            MyAnimator = GetComponent<Animator>();
            // The handler is called once by hand after subscribing so the label starts in the
            // current cheat state, not only after the next change.
            SROptions.Current.OnGoldInfoChange += Current_OnGoldInfoChange;
            Current_OnGoldInfoChange(SROptions.Current.ShowGoldCheat);
        }

        private void Current_OnGoldInfoChange(bool obj)
        {
            TextCheat.gameObject.SetActive(obj);
        }

        /// <summary>
        /// Runs every frame to show the shovel holder only while a held shovel has nearly finished
        /// its GetOutDirt animation, to switch the animator off once it is idle again, and to
        /// refresh the gold readout.
        /// </summary>
        void Update()
        {
            if (Singleton<ToolGun>.Instance.PickedObject != null && Singleton<ToolGun>.Instance.PickedObject.GetComponent<PlayerTool>().ToolType == PlayerTool.EPlayerToolType.SHOVEL)
            {
                Shovel sh = Singleton<ToolGun>.Instance.PickedObject.GetComponent<Shovel>();
                AnimatorStateInfo? state = sh.animator.GetCurrentAnimatorStateInfo(sh.animator.GetLayerIndex("Base Layer"));
                // At 95% or more of the clip the holder appears; otherwise it is hidden unless it
                // is unscrewing, which keeps it visible until that finishes.
                if (state.Value.IsName("GetOutDirt") && state.Value.normalizedTime >= 0.95f)
                {
                    ShovelHolder.gameObject.SetActive(true);
                }
                else
                {
                    if (!ShovelHolder.isUnscrewing)
                    {
                        ShovelHolder.gameObject.SetActive(false);
                    }
                }
            }
            else if (!ShovelHolder.isUnscrewing)
            {
                ShovelHolder.gameObject.SetActive(false);
            }

            // PlayFillInWaterAnim enables the animator; it is disabled again here as soon as the
            // layer is back in its idle state, so it does not keep running while nothing plays.
            if (this.MyAnimator.enabled)
            {
                if (this.MyAnimator.GetCurrentAnimatorStateInfo(this.MyAnimator.GetLayerIndex("New Layer")).IsName("Ilde"))
                {
                    this.MyAnimator.enabled = false;
                }
            }

            if (TextCheat.gameObject.activeSelf)
            {
                TextCheat.text = "Gold: " + Gold + System.Environment.NewLine;
                TextCheat.text += "Water: " + WaterVolume + System.Environment.NewLine;
                TextCheat.text += "Magnetite: " + MagnetiteVolume;
            }
        }

        public void OnPicked()
        {
            Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.BuckedPicked, null, null, new object[0]);
        }

        /// <summary>
        /// Adds a volume of one material and its gold. If it fits below MaxVolume it goes in whole;
        /// otherwise only the free space is taken and the gold is scaled by the share that fit.
        /// Example: capacity 15, holding 12, adding 5 mud with 2 gold: 17 does not fit, so 3 is
        /// added and gold grows by 3/5 × 2 = 1.2. A sum landing exactly on MaxVolume takes the
        /// partial branch with a share of 1.
        /// </summary>
        public void FillBucket(float volume, float goldCount, MaterialInBucketType fillMaterialType)
        {
			switch (fillMaterialType)
			{
                case MaterialInBucketType.Ground:
                    if (CurrentVolume + volume < MaxVolume)
                    {
                        // NaN inputs are skipped so they cannot turn the running totals into NaN.
                        if (!float.IsNaN(volume))
                        {
                            MudVolume += volume;
                        }
                        if (!float.IsNaN(goldCount))
                        {
                            Gold += goldCount;
                        }
                    }
                    else
                    {
                        // When the bucket is already full nothing is added, not even gold.
                        if (FillPct < 1)
                        {
                            float waterVolume = MaxVolume - CurrentVolume;
                            // Share of the offered volume that fits, used to scale the gold along
                            // with it.
                            float pct = (waterVolume) / (volume);
                            if (!float.IsNaN(waterVolume))
                            {
                                MudVolume += waterVolume;
                            }
                            if (!float.IsNaN(pct))
                            {
                                if (!float.IsNaN(goldCount))
                                {
                                    Gold += (pct) * goldCount;
                                }
                            }
                        }
                    }
                    break;
                case MaterialInBucketType.ClearWater:
                    if (CurrentVolume + volume < MaxVolume)
                    {
                        WaterVolume += volume;
                        Gold += goldCount;

                    }
                    else
                    {
                        if (FillPct < 1)
                        {
                            float waterVolume = MaxVolume - CurrentVolume;
                            float pct = (waterVolume) / (volume);

                            if (!float.IsNaN(waterVolume))
                            {
                                WaterVolume += waterVolume;
                            }
                            if (!float.IsNaN(pct))
                            {
                                if (!float.IsNaN(goldCount))
                                {
                                    Gold += (pct) * goldCount;
                                }
                            }
                        }
                    }
                    break;
                case MaterialInBucketType.GroundWithMagnetite:
                    if (CurrentVolume + volume < MaxVolume)
                    {
                        if (!float.IsNaN(volume))
                        {
                            MagnetiteVolume += volume;
                        }
                        if (!float.IsNaN(goldCount))
                        {
                            Gold += goldCount;
                        }
                    }
                    else
                    {
                        if (FillPct < 1)
                        {
                            float waterVolume = MaxVolume - CurrentVolume;
                            float pct = (waterVolume) / (volume);
                            if (!float.IsNaN(waterVolume))
                            {
                                MagnetiteVolume += waterVolume;
                            }
                            if (!float.IsNaN(pct))
                            {
                                if (!float.IsNaN(goldCount))
                                {
                                    Gold += (pct) * goldCount;
                                }
                            }
                        }
                    }
                    break;
                default:
					break;
			}      

            UpdatePlaneAndMass();
        }
        /// <summary>
        /// After a half-second delay it plays the pour effect and passes the contents to the first
        /// matching device component on the target, checked in the order below. It then turns the
        /// particle root to follow the bucket's tilt each frame for two seconds. If the target is
        /// null or has none of these components, the volumes are kept.
        /// </summary>
        public IEnumerator FillOutCorutine(GameObject objectFillIn)
        {
            yield return new WaitForSeconds(0.5f);
            // The effect plays whenever the bucket holds anything, even if no device receives the
            // contents.
            if (CurrentVolume > 0)
            {
                Wylej();
            }           

            // The separator, wave table, dirt box and trailer each receive everything and the
            // bucket is emptied; the pan takes only part.
            if (objectFillIn != null && objectFillIn.GetComponent<MagnetiteSeparator>() != null)
            {
                objectFillIn.GetComponent<MagnetiteSeparator>().FillIn(MudVolume, Gold, MagnetiteVolume, WaterVolume);
                Gold = 0;
                WaterVolume = 0;
                MudVolume = 0;
                MagnetiteVolume = 0;
            }
            else if (objectFillIn != null && objectFillIn.GetComponent<GoldPan>() != null)
            {
                //!!! take gold from bucket !!!
                if (CurrentVolume > 0)
                {
                    // The pan gets at most a quarter of capacity, and the same fraction of the
                    // gold and of each volume is removed. Example: capacity 15, water 4, mud 6,
                    // gold 2: 3.75 is poured at rate 0.375, 0.75 gold moves, water drops by 1.5
                    // and mud by 2.25.
                    float fillVolume = Mathf.Min(CurrentVolume, MaxVolume / 4.0f);
                    float rate = fillVolume / CurrentVolume;
                    float fillGold = Gold * rate;

                    objectFillIn.GetComponent<GoldPan>().FillIn(fillVolume, fillGold);
                    Gold -= fillGold;
                    // The total is captured before subtracting so each volume shrinks by its share
                    // of the original sum, not of a total that changes mid-subtraction.
                    var totalValue = CurrentVolume;
                    WaterVolume -= fillVolume * WaterVolume / totalValue;
                    MudVolume -= fillVolume * MudVolume / totalValue;
                    MagnetiteVolume -= fillVolume * MagnetiteVolume / totalValue;
                }
            }
            else if (objectFillIn != null && objectFillIn.GetComponent<WaveTable>() != null)
            {
                objectFillIn.GetComponent<WaveTable>().FillIn(CurrentVolume, Gold);
                Gold = 0;
                WaterVolume = 0;
                MudVolume = 0;
                MagnetiteVolume = 0;
            }
            else if (objectFillIn != null && objectFillIn.GetComponent<HogPanDirtBox>() != null)
            {
                HogPanDirtBox hgbox = objectFillIn.GetComponent<HogPanDirtBox>();
                hgbox.AddWaterToPlane(WaterVolume);
                // Water goes to the plane first on its own; mud with the gold and magnetite with
                // no gold then follow as separate additions.
                if (MudVolume > 0.0f || Gold > 0)
                {
                    hgbox.AddToPlane(MudVolume, Gold);
                }
                if (MagnetiteVolume > 0)
                {
                    hgbox.AddToPlane(MagnetiteVolume, 0);
                }
                Gold = 0;
                WaterVolume = 0;
                MudVolume = 0;
                MagnetiteVolume = 0;
            }
            else if (objectFillIn != null && objectFillIn.GetComponent<MagnetiteTrailer>() != null)
            {
                MagnetiteTrailer magnetiteTrailer = objectFillIn.GetComponent<MagnetiteTrailer>();

                // The trailer is given the magnetite and the other two volumes combined; gold is
                // not passed on and is cleared with the rest.
                magnetiteTrailer.FillIn(MagnetiteVolume, WaterVolume + MudVolume);
                Gold = 0;
                WaterVolume = 0;
                MudVolume = 0;
                MagnetiteVolume = 0;
            }
            UpdatePlaneAndMass();

            // The new seed takes effect at the next UpdatePlaneAndMass, so the next fill gets a
            // fresh surface pattern.
            Seed = UnityEngine.Random.Range(0f, 100000f);
            float time = 0;
            // Keeps the particle root aimed along the tilt while the pour plays, since the bucket
            // can keep moving.
            while (time < 2.0f)
            {
                time += Time.deltaTime;
                Vector3 cross = new Vector3(transform.up.x, 0, transform.up.z);
                Vector3 dir = cross.normalized;
                Vector3 rightVector = Vector3.Cross(transform.up, dir);
                Vector3 frontVector = Vector3.Cross(rightVector, transform.up);
                Quaternion lookRotation = Quaternion.LookRotation(frontVector, transform.up);
                ThrowWaterParticlesRoot.rotation = lookRotation;
                yield return null;
            }
        }

        public void FillOut(GameObject objectFillIn)
        {
            StartCoroutine(FillOutCorutine(objectFillIn));          
        }

        /// <summary>
        /// Plays the pour effect: the particle root is turned toward the side the bucket leans, and
        /// water or dirt particles and sound are chosen by which makes up more of the contents.
        /// </summary>
        void Wylej()
        {
            // Projecting the bucket's up onto the ground plane gives the tilt direction; two cross
            // products turn it into a forward axis perpendicular to up, so LookRotation points the
            // particles the way the rim is leaning.
            Vector3 cross = new Vector3(transform.up.x, 0, transform.up.z);
            Vector3 dir = cross.normalized;
            Vector3 rightVector = Vector3.Cross(transform.up, dir);
            Vector3 frontVector = Vector3.Cross(rightVector, transform.up);
            Quaternion lookRotation = Quaternion.LookRotation(frontVector, transform.up);
            ThrowWaterParticlesRoot.rotation = lookRotation;

            // Water wins only when it exceeds mud and magnetite together; a tie, such as 5 water
            // against 5 mud, plays dirt.
            if (WaterVolume > MudVolume + MagnetiteVolume)
            {
                ThrowWaterParticlesWater.Play();
            }
            else
            {
                ThrowWaterParticlesDirt.Play();
            }

            // With no water emitter assigned, a water-heavy pour falls back to the dirt sound.
            if (WaterVolume > MudVolume + MagnetiteVolume && WaterOut)
            {
                WaterOut.Play();
            }
            else if (DirtOutSound)
            {
                DirtOutSound.Play();
            }
        }

        /// <summary>
        /// Dirt pickups are absorbed only while MyHolder is null and their dirt volume fits below
        /// MaxVolume; otherwise a full-bucket hint is shown.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "VolumeDirt")
            {
                if (MyHolder == null)
                {
                    VirtualVolumeDirt volume = other.gameObject.GetComponent<VirtualVolumeDirt>();

                    // Only the dirt volume is tested against capacity; magnetite goes in first,
                    // and the dirt then passes through FillBucket, which trims it if the magnetite
                    // has taken the remaining space.
                    if (CurrentVolume + volume.DirtVolume < MaxVolume)
                    {
                        if (volume.Magnetite > 0)
                        {
                            FillBucket(volume.Magnetite, 0.0f, MaterialInBucketType.GroundWithMagnetite);
                        }

                        FillBucket(volume.DirtVolume, volume.Gold, MaterialInBucketType.Ground);
                        UpdatePlaneAndMass();
                        // Destroy takes effect at the end of the frame, so the pickup's amounts
                        // are zeroed first; another trigger on it in the same frame then adds
                        // nothing.
                        volume.DirtVolume = 0.0f;
                        volume.Gold = 0.0f;
                        volume.Magnetite = 0;
                        Destroy(volume.gameObject);
                    }
                    else
                    {
                        Singleton<HUD>.Instance.ShowHint("HINT_BUCKET_IS_FULL", string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Tops the bucket up to MaxVolume with clear water: offering the full capacity always
        /// lands in FillBucket's partial branch, which adds exactly the free space. It then starts
        /// the fill animation and sound.
        /// </summary>
        public void PlayFillInWaterAnim()
        {
            FillBucket(MaxVolume, 0.0f, MaterialInBucketType.ClearWater);
            UpdatePlaneAndMass();

            this.MyAnimator.enabled = true;
            this.MyAnimator.Play("FillBucketWithWater", MyAnimator.GetLayerIndex("New Layer"));
            WaterFill.Play();
        }

        /// <summary>
        /// Derives the surface shape, tint and mass from the current volumes; call it after any
        /// change to them.
        /// </summary>
        public void UpdatePlaneAndMass()
        {
            for (int i = 0; i < WaterPoints.Count; i++)
            {
                // Height for each point: Perlin noise of roughly 0 to 1 becomes a factor of 0.6 to
                // 1.0, times FillPct times 0.4. A full bucket gives about 0.24 to 0.4, an empty
                // one 0.
                float randomPos = (Mathf.PerlinNoise(Seed + WaterPoints[i].localPosition.x, Seed + WaterPoints[i].localPosition.y) * 0.4f + 0.6f) * FillPct * 0.4f;
                switch (i)
                {
                    // Points 1 to 4 are pushed apart from their rest positions by _coneDiff ×
                    // FillPct, two along y and two along x.
                    case 0:
                        WaterPoints[i].localPosition = new Vector3(WaterPoints[i].localPosition.x, WaterPoints[i].localPosition.y, randomPos + FillPct * (0.1f));
                        break;
                    case 1:
                        WaterPoints[i].localPosition = new Vector3(WaterPoints[i].localPosition.x, _startWaterPositions[i].y + _coneDiff * FillPct, randomPos);
                        break;
                    case 2:
                        WaterPoints[i].localPosition = new Vector3(WaterPoints[i].localPosition.x, _startWaterPositions[i].y - _coneDiff * FillPct, randomPos);
                        break;
                    case 3:
                        WaterPoints[i].localPosition = new Vector3(_startWaterPositions[i].x - _coneDiff * FillPct, WaterPoints[i].localPosition.y, randomPos);
                        break;
                    case 4:
                        WaterPoints[i].localPosition = new Vector3(_startWaterPositions[i].x + _coneDiff * FillPct, WaterPoints[i].localPosition.y, randomPos);
                        break;
                }
                WaterPoints[i].localPosition = new Vector3(WaterPoints[i].localPosition.x, WaterPoints[i].localPosition.y, randomPos);
            }
            // Magnetite-to-mud ratio, halved and clamped; with no mud it is set to 1. Example: 2
            // magnetite and 8 mud give 0.125.
            if (MudVolume > 0)
            {
                PlaneRenderer.material.SetFloat("_DirtMagnetite", Mathf.Clamp01((MagnetiteVolume / (MudVolume)) * 0.5f));
            }
            else
            {
                PlaneRenderer.material.SetFloat("_DirtMagnetite", 1);
            }

            // Solids-to-water ratio, treated the same way; a bucket with no water gets 1.
            if (WaterVolume > 0)
            {
                PlaneRenderer.material.SetFloat("_WaterDirtMagnetite", Mathf.Clamp01(((MagnetiteVolume + MudVolume) / (WaterVolume)) * 0.5f));
            }
            else
            {
                PlaneRenderer.material.SetFloat("_WaterDirtMagnetite", 1);
            }
            // Mass runs linearly from 2 when empty to 50 when full.
            _myRigidbody.mass = FillPct * 48 + 2;
        }

        /// <summary>
        /// Clears the highlight when the bucket leaves a water fill place.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.tag == "WaterFillPlace")
            {
                GetComponent<OutlineData>().ClearOutline();
            }
        }

        /// <summary>
        /// Adds the gold and the three volumes to the base class keys; surface shape, tint and mass
        /// are rebuilt from them on load, not saved.
        /// </summary>
        public override List<SaveSystem.XmlKey> Serialize()
        {
            var keys = base.Serialize();
            keys.Add(new SaveSystem.XmlKey("Gold", Gold));
            keys.Add(new SaveSystem.XmlKey("WaterVolume", WaterVolume));
            keys.Add(new SaveSystem.XmlKey("MudVolume", MudVolume));
            keys.Add(new SaveSystem.XmlKey("MagnetiteVolume", MagnetiteVolume));
            return keys;
        }

        /// <summary>
        /// Refreshes the surface and mass from the restored volumes.
        /// </summary>
        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            UpdatePlaneAndMass();
        }
    }
}
