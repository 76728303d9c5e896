/*
 * Keeps a dirt level between 0 and 1 and shows it by sliding MeshPoint from StartP to EndP.
 * AddDirt raises Target, and the wave table cleans it down while both its engine and water run.
 * Scale follows Target so the mesh moves gradually, and both values are saved.
 */
using SaveSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class DirtControler : MonoBehaviour, ISerializableComponent
    {
        public float CleaningSpeed = 0.1f;
        public float Speed = 1;
        public WaveTable MyWaveTable;
        public Transform MeshPoint;
        public Transform StartP, EndP;
        [Range(0, 1)]
        public float Target;
        [Range(0, 1)]
        public float Scale;

        void Start()
        {

        }

        void Update()
        {

        }

        void FixedUpdate()
        {
            if (MyWaveTable._EngineWorking && MyWaveTable._WaterWorking)
            {
                Target -= CleaningSpeed * Time.deltaTime;
                Target = Mathf.Clamp01(Target);
            }
            // Scale moves at most CleaningSpeed per second: with 0.1 and a 0.02 s step it closes
            // 0.002 toward Target on each call.
            Scale = Mathf.MoveTowards(Scale, Target, CleaningSpeed * Time.deltaTime);
            MeshPoint.position = Vector3.Lerp(StartP.position, EndP.position, Scale);
        }

        internal void AddDirt(float val)
        {
            Target += val*Speed;
            Target = Mathf.Clamp01(Target);
        }

        public List<XmlKey> Serialize()
        {
            List<XmlKey> toSave = new List<XmlKey>();
            toSave.Add(new XmlKey("Target", Target));
            toSave.Add(new XmlKey("Scale", Scale));
            return toSave;
        }

        public void AfterDeserialize()
        {
            
        }
    }
}
