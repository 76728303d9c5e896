/*
 * Moves a train of carriages along a smoothed railway point list and back again. CreateTrain keeps
 * the lead part TrainParts[0], spawns a random run of carriages behind it, and gives each a start
 * delay equal to the time the train needs to cover the gap. Play arms every part, and FixedUpdate
 * counts the delays down and calls RunTrain, which advances each carriage segment by segment. When
 * the last part reaches the end, the railway flips between Railway and RailwayBack, the train is
 * rebuilt before each outbound run, and play restarts after 5 seconds.
 */
using GoldDigger;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger {
    public class Train : MonoBehaviour {
        public Railway Railway;
        public Railway RailwayBack;

        public List<Carriage> PossibleTrainParts;
        public List<Carriage> TrainParts;

        public float Speed = 1.0f;

        /// <summary>
        /// The railway all carriages follow; each carriage starts from its first point, spaced from
        /// the others only by its delay.
        /// </summary>
        private Railway CurrentRailway;

        // Start is called before the first frame update
        void Start() {
            CurrentRailway = Railway;
            CreateTrain();
            Play();
        }

        public IEnumerator PlayDelayed(float delayTime) {
            yield return new WaitForSeconds(delayTime);
            Play();
        }

        public void Play() {
            for (int i = 0; i < TrainParts.Count; i++) {
                // Each part waits, stopped, for its own delay; the lead part keeps whatever Delay
                // it was given.
                TrainParts[i].CurrentDelay = TrainParts[i].Delay;
                TrainParts[i].Stoped = true;
                TrainParts[i].OnStation = false;
                RunTrain(TrainParts[i], i, TrainParts[i].Delay);
            }
        }

        private void FixedUpdate() {
            for (int i = 0; i < TrainParts.Count; i++) {
                // Only parts waiting to start count down, not parts parked at the end. A delay
                // that drops below zero releases the part, and RunTrain spends the negative
                // remainder as extra distance.
                if (TrainParts[i].Stoped && !TrainParts[i].OnStation) {
                    TrainParts[i].CurrentDelay -= Time.deltaTime;
                    if (TrainParts[i].CurrentDelay < 0) {
                        TrainParts[i].Stoped = false;
                    }
                }
                RunTrain(TrainParts[i], i, TrainParts[i].Delay);
            }
        }

        /// <summary>
        /// Progress runs 0..1 along the segment from currentPoint to currentPoint+1 and grows by
        /// Speed divided by the segment length each second: Speed 1 on a 2-unit segment with 0.02 s
        /// steps adds 0.01 per step.
        /// </summary>
        public void RunTrain(Carriage carriage, int carriageNum, float delay = 0) {
            if (carriage.CurrentDelay <= 0 && !carriage.Stoped) {
                carriage.transform.LookAt(CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint + 1]);
                carriage.transform.position = Vector3.Lerp(CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint], CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint + 1], carriage.Progress);
                carriage.Progress += 1 / Vector3.Distance(CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint], CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint + 1]) * Speed * Time.deltaTime;

                //Set time debt
                if (carriage.CurrentDelay < 0) {
                    // Converts the overshoot into distance: a delay of -0.01 s at Speed 1 on a
                    // 2-unit segment adds 0.005 progress.
                    carriage.Progress += 1 / Vector3.Distance(CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint], CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint + 1]) * Speed * -carriage.CurrentDelay;
                    carriage.CurrentDelay = 0;
                }

                //Point end
                if (carriage.Progress >= 1) {
                    // Carries leftover distance onto the next segment: progress 1.05 on a 2-unit
                    // segment leaves 0.1 units, which is 0.025 progress on a 4-unit segment at
                    // Speed 1. Only one segment is crossed per step.
                    float timeDebt = Vector3.Distance(CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint], CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint + 1]) * 1 / Speed * (carriage.Progress - 1);
                    carriage.currentPoint++;
                    carriage.Progress = 1 / Vector3.Distance(CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint], CurrentRailway.RailWaySegmentsSmothed[carriage.currentPoint + 1]) * Speed * timeDebt;
                }

                //Real end
                if (carriage.currentPoint >= CurrentRailway.RailWaySegmentsSmothed.Count - 2) {
                    carriage.currentPoint = 0;
                    carriage.Progress = 0;
                    carriage.Stoped = true;
                    carriage.OnStation = true;
                    // Only the last spawned carriage, whose delay is the largest, switches
                    // direction; the others wait parked until it arrives.
                    if (carriage == TrainParts[TrainParts.Count - 1]) {
                        if (CurrentRailway == Railway) {
                            CurrentRailway = RailwayBack;
                        } else {
                            // A new train is built only before each outbound run.
                            CreateTrain();
                            CurrentRailway = Railway;
                        }
                        StartCoroutine(PlayDelayed(Random.Range(5.0f, 5.0f)));
                    }
                }
            }
        }

        public void CreateTrain() {
            // Removes everything but index 0: RemoveAt(i--) keeps i at 1, so each pass deletes the
            // new second entry. TrainParts must hold the lead part, since an empty list throws at
            // TrainParts[0].
            for (int i = 1; i < TrainParts.Count; i++) {
                Destroy(TrainParts[i].gameObject);
                TrainParts.RemoveAt(i--);
            }
            // Integer Random.Range excludes the maximum, giving 5 to 49 carriages.
            int trainCount = Random.Range(5, 50);
            float zPos = TrainParts[0].Length;
            float delay = 0;
            var currPos = TrainParts[0].transform.position;
            for (int i = 0; i < trainCount; i++) {
                int num = Random.Range(0, PossibleTrainParts.Count);
                Debug.Log(num);
                // Carriages spawn along world -Z behind the lead part, with Length acting as half
                // a carriage's spacing: a lead length of 5 and a carriage length of 4 place the
                // first carriage 9 behind and the next such carriage 17 behind.
                Carriage spawnedCarriage = GameObject.Instantiate(PossibleTrainParts[num].gameObject, TrainParts[0].transform.position - Vector3.forward * (PossibleTrainParts[num].Length + zPos), Quaternion.identity).GetComponent<Carriage>();
                spawnedCarriage.transform.SetParent(this.transform);
                zPos += PossibleTrainParts[num].Length * 2;
                TrainParts.Add(spawnedCarriage);
                // Delay accumulates gap/Speed: gaps of 9 and 8 at Speed 1 give delays of 9 and 17
                // seconds.
                delay += Vector3.Distance(currPos, spawnedCarriage.transform.position) / Speed;
                spawnedCarriage.Delay = delay;
                spawnedCarriage.RoatationAtPoint = TrainParts[0].transform.rotation;
                currPos = spawnedCarriage.transform.position;
            }
        }
    }
}
