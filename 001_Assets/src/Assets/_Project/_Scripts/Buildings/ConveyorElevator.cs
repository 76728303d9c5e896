/*
 * Moves a loop of buckets that lift dirt, gold and magnetite from a ConveyorGround and throw it
 * out as new VirtualVolumePrefab objects. Awake pairs each bucket transform with a
 * ConveyorElevatorBucket that walks the points of Spline.GeneratedTransform. While MyPower has
 * power, Update shifts the buckets with MoveTracks and then advances each one with PlayAnim. A
 * bucket that reaches a point whose name contains "ThrowIn" draws material from MyConveyorGround,
 * and one that reaches a "ThrowOut" point spawns volumes carrying its load. Serialize and
 * Deserialize store each bucket's load and spline position under keys suffixed with its index in
 * MyBuckets.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using FMODUnity;
using UnityEngine;
using SaveSystem;

namespace GoldDigger
{
    [BalanceSheet]
    public partial class ConveyorElevator : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// Most dirt one bucket takes from the ground at a ThrowIn point; gold and magnetite come
        /// along in the same proportion.
        /// </summary>
        [BalanceSheetAttribute] public float BucketCapacity = 0.5f;

        [BalanceSheetPropertyDrawerKey, System.Xml.Serialization.XmlIgnore]
        public string BucketCapacityPropertyDrawerKey;
        
        
        /// <summary>
        /// ThrowX and ThrowZ are min/max ranges for random sideways and forward offsets of spawned
        /// volumes in the bucket Quad's local space; of ThrowY only x is read, as a fixed downward
        /// offset.
        /// </summary>
        public Vector2 ThrowX;
        public Vector2 ThrowY;
        public Vector2 ThrowZ;
        
        /// <summary>
        /// Each bucket's starting local pose, captured in Awake and indexed like Buckets after the
        /// reversal.
        /// </summary>
        protected FastTransform[] BucketTransform;

        public List<Transform> Buckets;

        public CatmullRomSpline Spline;

        public List<ConveyorElevatorBucket> MyBuckets;
        public GameObject VirtualVolumePrefab;

        /// <summary>
        /// Shared phase of MoveTracks in [0, 1), kept across frames through the ref parameter.
        /// </summary>
        protected float TrackOffsetPctL;
        private void Awake()
        {
            // The reversal happens before both loops, so BucketTransform, MyBuckets and the
            // save-key indices all follow the reversed order.
            Buckets.Reverse();
            BucketTransform = new FastTransform[Buckets.Count];
            for (int i = 0; i < Buckets.Count; i++)
            {
                BucketTransform[i] = new FastTransform(Buckets[i].transform, Space.Self);
            }

            // Start points are spread evenly along the spline: with 20 generated points and 4
            // buckets, i * 5 gives 0, 5, 10 and 15, rounded to the nearest integer when the
            // division is not exact.
            for (int i = 0; i < Buckets.Count; i++)
            {
                MyBuckets.Add(new ConveyorElevatorBucket(Buckets[i].gameObject, Spline,
                    Mathf.RoundToInt((Spline.GeneratedTransform.Count * 1f / (Buckets.Count * 1f)) * i), this));
            }
        }

        public float TrackSpeed = 1f;

        public ConveyorGround MyConveyorGround;

        public PowerConsumer MyPower;

        public List<StudioEventEmitter> EngineEmmiters;

        public bool EngineSoundPlayed;

        public List<ParticleSystem> Particles;

        public void Update()
        {
            if (MyPower.HavePower)
            {
                // PlayAnim runs after MoveTracks and sets the world position and rotation of the
                // same bucket objects, so the spline pose is the one left at the end of the frame.
                MoveTracks(TrackSpeed, Buckets, BucketTransform, ref TrackOffsetPctL);
                for (int i = 0; i < MyBuckets.Count; i++)
                {
                    MyBuckets[i].PlayAnim(speed);
                }

                // The flag makes start and release happen once per change of power rather than
                // every frame; losing power only sets Release to 1 and leaves the emitters
                // playing.
                if (!EngineSoundPlayed)
                {
                    EngineSoundPlayed = true;
                    foreach (StudioEventEmitter studioEventEmitter in EngineEmmiters)
                    {
                        studioEventEmitter.SetParameter("Release", 0);
                        studioEventEmitter.Play();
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
        }

        /// <summary>
        /// Interpolates each track from its own default pose toward the next track's default pose,
        /// so a full phase cycle moves every track into its neighbour's place; the last track heads
        /// toward the first.
        /// </summary>
        protected virtual void MoveTracks(float trackRpm, List<Transform> tracks, FastTransform[] tracksDefaults,
            ref float tracksOffsetPct)
        {
            // The phase grows by trackRpm / 60 per second and wraps at 1, so with trackRpm 30 a
            // cycle takes 2 seconds; on the wrap each track jumps back to its own default pose,
            // the spot the previous track has just reached.
            tracksOffsetPct = Mathf.Repeat(tracksOffsetPct + Time.deltaTime * trackRpm / 60f, 1f);
            for (var i = 0; i < tracks.Count; i++)
            {
                var next = i + 1;
                if (next == tracks.Count)
                {
                    next = 0;
                }

                tracks[i].localPosition = Vector3.Lerp(tracksDefaults[i].Position, tracksDefaults[next].Position,
                    tracksOffsetPct);
                tracks[i].localRotation = Quaternion.Lerp(tracksDefaults[i].Rotation, tracksDefaults[next].Rotation,
                    tracksOffsetPct);
            }
        }

        public float speed = 1f;

        [System.Serializable]
        public partial class ConveyorElevatorBucket
        {
            public GameObject MyObject;
            public float MyAmimTime;
            public int CurrentAnimPoint;
            public CatmullRomSpline MySpline;

            public ConveyorElevator MyElevator;

            public float Gold;
            public float Dirt;
            public float Magnetite;
            public ConveyorElevatorBucket(GameObject myObject, CatmullRomSpline mySpline, int myStartPoint, ConveyorElevator myElevator)
            {
                this.MyObject = myObject;
                this.MyAmimTime = 0;
                this.MySpline = mySpline;
                this.CurrentAnimPoint = myStartPoint;
                this.MyElevator = myElevator;
                // The Quad child is the fill visual: hidden here, shown after a ThrowIn load, and
                // hidden again when a ThrowOut spawns volumes.
                Transform quad = MyObject.transform.Find("Quad");
                quad.gameObject.SetActive(false);
            }

            public void PlayAnim(float speed)
            {
                // MyAmimTime is the 0–1 progress from point CurrentAnimPoint - 1 to
                // CurrentAnimPoint, so at speed 1 each segment takes one second whatever its
                // length.
                this.MyAmimTime += Time.deltaTime * (speed);
                this.MyObject.transform.position = Vector3.Lerp(
                    this.MySpline.GeneratedTransform[
                        ClampListPos(
                            this.CurrentAnimPoint - 1, this.MySpline.GeneratedTransform)].position,
                    this.MySpline.GeneratedTransform[
                        ClampListPos(this.CurrentAnimPoint, this.MySpline.GeneratedTransform)].position,
                    this.MyAmimTime);
                this.MyObject.transform.rotation = Quaternion.Slerp(
                    this.MySpline.GeneratedTransform[
                        ClampListPos(
                            this.CurrentAnimPoint - 1, this.MySpline.GeneratedTransform)].rotation,
                    this.MySpline.GeneratedTransform[
                        ClampListPos(this.CurrentAnimPoint, this.MySpline.GeneratedTransform)].rotation,
                    this.MyAmimTime);

                // Subtracting 1 below keeps the overshoot, so the next segment starts where this
                // frame left off; only one point is passed per frame, even if progress exceeds 2.
                if (this.MyAmimTime >= 1f)
                {
                    if (this.MySpline.GeneratedTransform[ClampListPos(
                        this.CurrentAnimPoint, this.MySpline.GeneratedTransform)].gameObject.name.Contains("ThrowOut"))
                    {
                        if (Dirt > 0)
                        {
                            // Integer Random.Range excludes its upper bound, so 4 to 7 volumes
                            // spawn, each with an equal share; for example, Dirt 0.5 over 5
                            // volumes gives 0.1 each.
                            int rand = UnityEngine.Random.Range(4, 8);
                            for (int i = 0; i < rand; i++)
                            {
                                GameObject go = UnityEngine.GameObject.Instantiate(MyElevator.VirtualVolumePrefab);
                                
                                Transform quad = MyObject.transform.Find("Quad");
                                go.transform.position = quad.TransformPoint(-UnityEngine.Vector3.up * MyElevator.ThrowY.x +
                                                                    UnityEngine.Vector3.right *
                                                                    UnityEngine.Random.Range(MyElevator.ThrowX.x,
                                                                        MyElevator.ThrowX.y) +
                                                                    UnityEngine.Vector3.forward *
                                                                    UnityEngine.Random.Range(MyElevator.ThrowZ.x,
                                                                        MyElevator.ThrowZ.y));
                                go.GetComponent<VirtualVolumeDirt>().DirtVolume = Dirt / rand;
                                go.GetComponent<VirtualVolumeDirt>().Gold = Gold / rand;
                                go.GetComponent<VirtualVolumeDirt>().Magnetite = Magnetite / rand;
                                go.GetComponent<Rigidbody>().maxDepenetrationVelocity = 1f;
                                quad.gameObject.SetActive(false);
                            }

                            // Contents are cleared only after every volume has taken its share,
                            // because the loop divides the current totals.
                            Magnetite = 0;
                            Gold = 0;
                            Dirt = 0;
                            
                            foreach (ParticleSystem system in MyElevator.Particles)
                            {
                                system.Play();
                            }
                        }
                    }
                    else if (this.MySpline.GeneratedTransform[ClampListPos(
                                 this.CurrentAnimPoint, this.MySpline.GeneratedTransform)].gameObject.name.Contains(
                                 "ThrowIn") && MyElevator.MyConveyorGround != null && MyElevator.MyConveyorGround.MyPower.HavePower && MyElevator.MyConveyorGround.Dirt > 0)
                    {
                        // needPercents is the fraction of the ground pool taken: with capacity
                        // 0.5, ground Dirt 2 and Gold 0.4 it is 0.25, so the bucket gets 0.5 dirt
                        // and 0.1 gold and the ground keeps 1.5 and 0.3; if ground Dirt is below
                        // capacity the fraction is 1 and everything is taken.
                        float needPercents = Mathf.Min(MyElevator.BucketCapacity, MyElevator.MyConveyorGround.Dirt) / MyElevator.MyConveyorGround.Dirt;
                        // Loads are added, so a bucket that passes several ThrowIn points before a
                        // ThrowOut carries more than BucketCapacity.
                        Gold += MyElevator.MyConveyorGround.Gold * needPercents;
                        Dirt += MyElevator.MyConveyorGround.Dirt * needPercents;
                        Magnetite += MyElevator.MyConveyorGround.Magnetite * needPercents;
                        
                        MyElevator.MyConveyorGround.Gold -= MyElevator.MyConveyorGround.Gold * needPercents;
                        MyElevator.MyConveyorGround.Dirt -= MyElevator.MyConveyorGround.Dirt * needPercents;
                        MyElevator.MyConveyorGround.Magnetite -= MyElevator.MyConveyorGround.Magnetite * needPercents;
                        
                        Transform quad = MyObject.transform.Find("Quad");
                        quad.gameObject.SetActive(true);
                    }
                    this.MyAmimTime -= 1f;
                    this.CurrentAnimPoint += 1;
                    this.CurrentAnimPoint %= this.MySpline.GeneratedTransform.Count;

                }
            }

            /// <summary>
            /// Maps -1 to the last index and Count to 0, so with 20 points the first segment runs
            /// from point 19 to point 0; in-range indices pass through unchanged.
            /// </summary>
            int ClampListPos<T>(int pos, List<T> MyList)
            {
                if (pos < 0)
                {
                    pos = MyList.Count - 1;
                }

                if (pos > MyList.Count)
                {
                    pos = 1;
                }
                else if (pos > MyList.Count - 1)
                {
                    pos = 0;
                }

                return pos;
            }

            public void OnAnimationEnd()
            {
            }
            
            public List<XmlKey> Serialize(string id_str)
            {
                var data = new List<XmlKey>();
                data.Add(new XmlKey("Dirt" + id_str, Dirt));
                data.Add(new XmlKey("Gold" + id_str, Gold));
                data.Add(new XmlKey("Magnetite" + id_str, Magnetite));
                data.Add(new XmlKey("MyAmimTime" + id_str, MyAmimTime));
                data.Add(new XmlKey("CurrentAnimPoint" + id_str, CurrentAnimPoint));
                return data;
            }

            /// <summary>
            /// Only keys that match this bucket's suffix exactly are read; a bucket whose keys are
            /// absent keeps its current values.
            /// </summary>
            public void Deserialize(List<XmlKey> data, string idSuffix)
            {
                foreach (XmlKey key in data)
                {
                    if (key.Key == "Dirt" + idSuffix) Dirt = key.GetFloat();
                    else if (key.Key == "Gold" + idSuffix) Gold = key.GetFloat();
                    else if (key.Key == "Magnetite" + idSuffix) Magnetite = key.GetFloat();
                    else if (key.Key == "MyAmimTime" + idSuffix) MyAmimTime = key.GetFloat();
                    else if (key.Key == "CurrentAnimPoint" + idSuffix) CurrentAnimPoint = key.GetInt();
                }
            }
        }

        /// <summary>
        /// The suffix is the bucket's index in MyBuckets, so loading depends on MyBuckets having
        /// the same order and count as when the data was saved.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            var data = new List<XmlKey>();
            for (int i = 0; i < MyBuckets.Count; i++)
            {
                data.AddRange(MyBuckets[i].Serialize(i.ToString()));
            }

            return data;
        }

        public void Deserialize(List<XmlKey> data)
        {
            for (int i = 0; i < MyBuckets.Count; i++)
            {
                MyBuckets[i].Deserialize(data, i.ToString());
            }
        }

        public void AfterDeserialize()
        {
        }
    }
}
