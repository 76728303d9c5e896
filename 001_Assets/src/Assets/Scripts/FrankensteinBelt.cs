/*
 * Collects dirt dropped into a trigger box and carries it along a two-part belt as visible chunks,
 * each of which ends by spawning a new virtual-volume object with its share of the material.
 * OnVolumeEnter adds incoming dirt, gold and magnetite to three running totals. While the belt is
 * enabled and the linked FuelStationController has fuel, Update splits off one load at random
 * intervals through SpawnDirt, moves every BeltDirt with UpdateDirtPosition and drains fuel from
 * that station. Chunks follow CurrentPath, which UpdatePath builds, so the path must be filled
 * before chunks can move.
 */
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace GoldDigger
{
    [BalanceSheet]
    public class FrankensteinBelt : MonoBehaviour, SaveSystem.ISerializableComponent
    {
        [BalanceSheetPropertyDrawerKey]
        [XmlIgnore]
        public string MaxVolumePropertyDrawerKey;

        [BalanceSheet]
        public float MaxVolume = 20f;

        [BalanceSheetPropertyDrawerKey]
        [XmlIgnore]
        public string OneLoadVolumePropertyDrawerKey;

        [BalanceSheet]
        public float OneLoadVolume = 0.05f;

        [BalanceSheetPropertyDrawerKey]
        [XmlIgnore]
        public string FuelConsumptionPropertyDrawerKey;

        [BalanceSheet]
        public float FuelConsumption = 0.001f;

        public ContactForwarder VolumeBox;
        public List<Transform> CurrentPath = new List<Transform>();

        public List<Transform> Part1Transforms;
        public List<Transform> Part2Transforms;

        public List<BeltDirt> CurrentObjects = new List<BeltDirt>();
        public GameObject VirtualVolumePrefab;
        public Indicator BucketFill;

        /// <summary>
        /// Running totals waiting to go on the belt. Each load that Update splits off takes gold
        /// and magnetite in the same proportion as its dirt, so spawning does not change the mix.
        /// </summary>
        public float GoldVolume = 0;
        public float DirtVolume = 0;
        public float MagnetiteVolume = 0;
        /// <summary>
        /// Lower (x) and upper (y) bounds, in seconds, of the random wait between two loads.
        /// </summary>
        public Vector2 SpawnInterval;

        public bool IsEnabled = false;

        public GameObject Part1VFX;
        public GameObject Part2VFX;

        public StudioEventEmitter BeltSound;
        public StudioEventEmitter EngineSound;

        bool isSoundPlayed = false;

        /// <summary>
        /// Countdown to the next load. A load is split off only once it falls below zero, and it is
        /// then reset from SpawnInterval.
        /// </summary>
        float lastSpawn = 0f;

        public List<GameObject> ObjectPrefabs = new List<GameObject>();
        private MachineController frankensteinMachineController;
        /// <summary>
        /// A random pick equal to this index is moved on to the next prefab.
        /// </summary>
        public int LastPrefab = -1;

        public float TextureOffsetSpeed = 0.05f;
        public float TextureOffset = 0f;

        public void Awake()
        {
            VolumeBox.TriggerEnterEvent += OnVolumeEnter;
            frankensteinMachineController = gameObject.GetComponentInParent<MachineController>();
        }

        public List<SaveSystem.XmlKey> Serialize()
        {
            List<SaveSystem.XmlKey> xmlKeys = new List<SaveSystem.XmlKey>();

            xmlKeys.Add(new SaveSystem.XmlKey("IsEnabled", IsEnabled));

            xmlKeys.Add(new SaveSystem.XmlKey("GoldVolume", GoldVolume));
            xmlKeys.Add(new SaveSystem.XmlKey("DirtVolume", DirtVolume));
            xmlKeys.Add(new SaveSystem.XmlKey("MagnetiteVolume", MagnetiteVolume));

            xmlKeys.Add(new SaveSystem.XmlKey("lastSpawn", lastSpawn));

            // The count goes before the chunks, so a reader knows how many indexed BeltDirt key
            // groups follow.
            xmlKeys.Add(new SaveSystem.XmlKey("CurrentObjectsC", CurrentObjects.Count));
            for (int i = 0; i < CurrentObjects.Count; i++)
            {
                xmlKeys.AddRange(CurrentObjects[i].Serialize(i));
            }

            return xmlKeys;
        }

        public void AfterDeserialize()
        {
        }

        public StudioEventEmitter DirtInSound;

        public bool DirtInSoundPlayed = false;

        Coroutine ShakerInCorutine;

        /// <summary>
        /// OnVolumeEnter restarts this on every arrival, so the sound is released 0.5 s after the
        /// last dirt comes in.
        /// </summary>
        private IEnumerator DirtInCorutine()
        {
            yield return new WaitForSeconds(0.5f);
            DirtInSound.SetParameter("Release", 1);
            DirtInSoundPlayed = false;
        }

        public FuelStationController MyFuel;
        public float lastTimeFuelCheck = 0f;

        public void Start()
        {
            // Starts the fuel clock now, so the first Update charges only for time after start.
            lastTimeFuelCheck = GameStateManager.Instance.GameTime;
            Belt1Renderer.materials[1] = new Material(BeltMaterial);
            BeltMaterial = Belt1Renderer.materials[1];

            Belt2Renderer.materials[1] = new Material(BeltMaterial);
            BeltMaterial2 = Belt2Renderer.materials[1];
        }

        // Update is called once per frame
        public void Update()
        {
            // The effects show only when the belt runs, has fuel and carries more than one chunk.
            Part1VFX.gameObject.SetActive(IsEnabled && CurrentObjects.Count > 1 && MyFuel.HaveFuel);
            Part2VFX.gameObject.SetActive(IsEnabled && CurrentObjects.Count > 1 && MyFuel.HaveFuel);
            // Game time since the previous frame. lastTimeFuelCheck is reset at the end of every
            // Update, even when the belt is off, so fuel is charged only for running time.
            float dt = GameStateManager.Instance.GameTime - lastTimeFuelCheck;
            if (IsEnabled && MyFuel.HaveFuel)
            {
                // A chunk that reaches the end returns true and is removed. i steps back so the
                // element that shifts into slot i is not skipped.
                for (int i = 0; i < CurrentObjects.Count; i++)
                {
                    if(CurrentObjects[i].UpdateDirtPosition(CurrentPath))
                    {
                        CurrentObjects.RemoveAt(i);
                        i--;
                    }
                }

                if (DirtVolume > 0 && lastSpawn < 0)
                { 
                    // Example: OneLoadVolume 0.05, DirtVolume 2 and GoldVolume 0.1 give dirt 0.05,
                    // dirtPercent 0.025 and gold 0.0025. When less than one load is left,
                    // dirtPercent is 1, so all remaining gold and magnetite go with it.
                    float dirt = Mathf.Min(OneLoadVolume, DirtVolume);
                    float dirtPercent = dirt / DirtVolume;
                    float gold = dirtPercent * GoldVolume;
                    float magnetite = dirtPercent * MagnetiteVolume;
                    SpawnDirt(dirt, gold, magnetite);
                    DirtVolume -= dirt;
                    GoldVolume -= gold;
                    MagnetiteVolume -= magnetite;
                    lastSpawn = UnityEngine.Random.Range(SpawnInterval.x, SpawnInterval.y);
                }

                TextureOffset += (Time.deltaTime * TextureOffsetSpeed);
                BeltMaterial.SetTextureOffset("_MainTex", new Vector2(0, TextureOffset));
                BeltMaterial2.SetTextureOffset("_MainTex", new Vector2(0, TextureOffset));
                lastSpawn -= Time.deltaTime;
                // Fuel is taken straight from the station's tank, and the station's own Update
                // clamps it at zero.
                MyFuel.CurrentCapacity -= dt * FuelConsumption;
            }

            // OnVolumeEnter checks the limit before adding, so this fraction can pass 1. For
            // example, 19.9 plus an incoming 0.5 gives 20.4 of 20.
            BucketFill.SetState(Indicator.State.Green);
            BucketFill.SetPerc(DirtVolume / MaxVolume);

            // isSoundPlayed makes each branch run once per change of running state: play on start,
            // and set Release to 1 when the belt stops or runs out of fuel.
            if(IsEnabled && MyFuel.HaveFuel && !isSoundPlayed)
            {
                EngineSound.SetParameter("Release", 0f);
                EngineSound.Play();
                BeltSound.Play();
                isSoundPlayed = true;
            }

            else if((!IsEnabled || !MyFuel.HaveFuel) && isSoundPlayed)
            {
                EngineSound.SetParameter("Release", 1f);
                BeltSound.SetParameter("Release", 1f);
                isSoundPlayed = false;
            }

            lastTimeFuelCheck = GameStateManager.Instance.GameTime;
        }

        public Material BeltMaterial;
        public Material BeltMaterial2;
        public MeshRenderer Belt1Renderer;
        public MeshRenderer Belt2Renderer;

        /// <summary>
        /// Only objects with VirtualVolumeDirt are taken. Their material is added while DirtVolume
        /// is below MaxVolume and lost otherwise, but the object is destroyed either way.
        /// </summary>
        private void OnVolumeEnter(Collider collider)
        {
            VirtualVolumeDirt virtualVolumeDirt = collider.gameObject.GetComponent<VirtualVolumeDirt>();
            if (virtualVolumeDirt != null)
            {
                if (DirtVolume < MaxVolume)
                {
                    GoldVolume += virtualVolumeDirt.Gold;
                    DirtVolume += virtualVolumeDirt.DirtVolume;
                    MagnetiteVolume += virtualVolumeDirt.Magnetite;
                }

                // Destroy takes effect at the end of the frame, so anything else that reads this
                // object in the same frame finds no gold or magnetite.
                virtualVolumeDirt.Gold = 0;
                virtualVolumeDirt.Magnetite = 0;

                Destroy(virtualVolumeDirt.gameObject);
                // The sound starts once per run of arrivals. Each arrival restarts the coroutine,
                // which pushes the release back another 0.5 s.
                if (!DirtInSoundPlayed)
                {
                    DirtInSound.SetParameter("Release", 0);
                    DirtInSound.Play();
                    DirtInSoundPlayed = true;
                }

                if (ShakerInCorutine != null)
                {
                    StopCoroutine(ShakerInCorutine);
                }
                ShakerInCorutine = StartCoroutine(DirtInCorutine());
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            for(int i = 0; i < Part1Transforms.Count; i++)
            {
                Gizmos.DrawSphere(Part1Transforms[i].position, 0.2f);
            }
            for (int i = 0; i < Part2Transforms.Count; i++)
            {
                Gizmos.DrawSphere(Part2Transforms[i].position, 0.2f);
            }

            UpdatePath();

            if (CurrentPath.Count > 0)
            {
                Transform lastT = CurrentPath[0];
                for (int i = 1; i < CurrentPath.Count; i++)
                {
                    Gizmos.DrawLine(lastT.position, CurrentPath[i].position);
                    lastT = CurrentPath[i];
                }
            }
        }

        /// <summary>
        /// Path order: Part1Transforms from index 1 on (index 0 is where SpawnDirt places chunks),
        /// then Part2Transforms from the first point above the last Part1 point. Needs at least one
        /// Part1 transform.
        /// </summary>
        public void UpdatePath()
        {
            CurrentPath.Clear();

            Transform lastT = Part1Transforms[0];
            for (int i = 1; i < Part1Transforms.Count; i++)
            {
                CurrentPath.Add(Part1Transforms[i]);
                lastT = Part1Transforms[i];
            }

            int p2id = 0;
            for (int i = 0; i < Part2Transforms.Count; i++)
            {
                // "Above" means positive y in the local space of the last Part1 point. If no Part2
                // point qualifies, p2id stays 0 and all of Part2 is added.
                if(Part1Transforms[Part1Transforms.Count - 1].InverseTransformPoint(Part2Transforms[i].position).y > 0)
                {
                    p2id = i;
                    break;
                }
            }

            for (int i = p2id; i < Part2Transforms.Count; i++)
            {
                CurrentPath.Add(Part2Transforms[i]);
                lastT = Part2Transforms[i];
            }
        }


        public BeltDirt SpawnDirt(float dirt, float gold, float magnetite)
        {
            BeltDirt bd = new BeltDirt();
            bd.MyDirtVolume = dirt;
            bd.MyGoldVolume = gold;
            bd.MyMagnetiteVolume = magnetite;

            // Example: with three prefabs and LastPrefab 2, a draw of 2 wraps to 0.
            int id = UnityEngine.Random.Range(0, ObjectPrefabs.Count);
            if(LastPrefab == id)
            {
                id++;
                id %= ObjectPrefabs.Count;
            }

            bd.MyObject = Instantiate(ObjectPrefabs[id], Part1Transforms[0].position, Quaternion.identity, transform);
            bool flipX = UnityEngine.Random.Range(0, 2) == 1;
            bool flipY = UnityEngine.Random.Range(0, 2) == 1;
            bd.MyObject.transform.localScale = new Vector3(flipX ? 1 : -1, flipY ? 1 : -1, 1);
            bd.MyObject.transform.localRotation = Quaternion.Euler(0, 270, 90 + UnityEngine.Random.Range(-20f, 20f));
            bd.VirtualVolumePrefab = VirtualVolumePrefab;
            CurrentObjects.Add(bd);

            return bd;
        }

        /// <summary>
        /// One chunk on the belt. The integer part of CurrentProgress is the index of the segment
        /// it is on, and the fraction is its position along that segment.
        /// </summary>
        [Serializable]
        public class BeltDirt
        {
            public GameObject MyObject;
            public int MyObjectID;
            public float MyDirtVolume = 0;
            public float MyGoldVolume = 0;
            public float MyMagnetiteVolume = 0;
            public float CurrentProgress = 0;
            public GameObject VirtualVolumePrefab;
            public List<Transform> MyPathAfterDrop = new List<Transform>();
            
            public bool UpdateDirtPosition(List<Transform> myPath)
            {
                // First phase: follows the live path at one segment per second. It runs while the
                // progress, rounded up, is below the last index, so on a 5-point path the chunk is
                // released just past point 3.
                if(MyPathAfterDrop.Count == 0 && Mathf.CeilToInt(CurrentProgress) < myPath.Count - 1)
                {
                    CurrentProgress += Time.deltaTime;
                    // At progress 20 the path is copied into MyPathAfterDrop, and from then on the
                    // chunk follows the copy in the block below.
                    if(CurrentProgress >= 20 && MyPathAfterDrop.Count == 0)
                    {
                        MyPathAfterDrop.AddRange(myPath);
                    }
                    else if (CurrentProgress < 20)
                    {
                        MyObject.transform.position = Vector3.LerpUnclamped(myPath[Mathf.FloorToInt(CurrentProgress)].position, myPath[Mathf.CeilToInt(CurrentProgress)].position, CurrentProgress % 1);
                    }
                    return false;
                }

                // While MyPathAfterDrop is empty its count minus one is -1, so a chunk that
                // finished the first phase falls straight through to release.
                if (Mathf.CeilToInt(CurrentProgress) < MyPathAfterDrop.Count - 1)
                {
                    CurrentProgress += Time.deltaTime;
                    MyObject.transform.position = Vector3.LerpUnclamped(MyPathAfterDrop[Mathf.FloorToInt(CurrentProgress)].position, MyPathAfterDrop[Mathf.CeilToInt(CurrentProgress)].position, CurrentProgress % 1);
                    return false;
                }


                // Creates a virtual-volume object carrying this chunk's volumes at the chunk's
                // pose, and destroys the visual. Returning true tells the belt to drop the entry.
                GameObject go = GameObject.Instantiate(VirtualVolumePrefab, MyObject.transform.position, MyObject.transform.rotation);
                VirtualVolumeDirt vvd = go.GetComponent<VirtualVolumeDirt>();
                vvd.DirtVolume = MyDirtVolume;
                vvd.Gold = MyGoldVolume;
                vvd.Magnetite = MyMagnetiteVolume;
                GameObject.Destroy(MyObject.gameObject);


                return true;
            }

            public List<SaveSystem.XmlKey> Serialize(int id)
            {
                List<SaveSystem.XmlKey> xmlKeys = new List<SaveSystem.XmlKey>();

                // The list index prefixes each key, e.g. BeltDirt0MyDirtVolume, so many chunks can
                // share one key list.
                string prefix = "BeltDirt" + id.ToString();
                xmlKeys.Add(new SaveSystem.XmlKey(prefix + "MyObjectID", MyObjectID));
                xmlKeys.Add(new SaveSystem.XmlKey(prefix + "MyDirtVolume", MyDirtVolume));
                xmlKeys.Add(new SaveSystem.XmlKey(prefix + "MyGoldVolume", MyGoldVolume));
                xmlKeys.Add(new SaveSystem.XmlKey(prefix + "MyMagnetiteVolume", MyMagnetiteVolume));
                xmlKeys.Add(new SaveSystem.XmlKey(prefix + "CurrentProgress", CurrentProgress));

                return xmlKeys;
            }
        }
    }
}
