/*
 * Displays a gold amount on a bar, and each bar stays in a static list for its lifetime.
 * SetGoldVolume splits the amount into digits written to a per-bar material copy, positions those
 * digits, and scales the bar's size and mass with the amount. Start applies the inspector value,
 * and only GoldVolume is saved.
 */
using SaveSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoldDigger
{
    public class GoldBar : MonoBehaviour, ISerializableComponent
    {
        /// <summary>
        /// Shared across all bars; filled in Awake and emptied in OnDestroy, so it lists the bars
        /// currently alive.
        /// </summary>
        public static List<GoldBar> Instances = new List<GoldBar>();
        public float GoldVolume;

        // Use this for initialization
        void Awake()
        {
            Instances.Add(this);
        }

        private void Start()
        {
            SetGoldVolume(GoldVolume);
        }

        void OnDestroy()
        {
            if (Instances.Contains(this))
            {
                Instances.Remove(this);
            }
        }

        public void SetGoldVolume(float vol)
        {
            GoldVolume = vol;
            // Copies the material before writing digits so other renderers sharing it keep their
            // own values.
            var material = new Material(GetComponent<MeshRenderer>().material);
            GetComponent<MeshRenderer>().material = material;
            // The digits are hundreds, tens, units and tenths: 123.45 gives 1, 2, 3 and 4, and 7.5
            // gives 0, 0, 7 and 5.
            int part1 = Mathf.FloorToInt(GoldVolume / 100);
            int part2 = Mathf.FloorToInt(GoldVolume / 10) - part1 * 10;
            int part3 = Mathf.FloorToInt(GoldVolume) - part1 * 100 - part2 * 10;
            int part4 = Mathf.FloorToInt(GoldVolume * 10) - 10 * (part3 + part1 * 100 + part2 * 10);
            // A zero hundreds or tens digit is sent to the shader as 10 instead of 0.
            material.SetInt("_1Slot", part1 > 0 ? part1 : 10);
            material.SetInt("_2Slot", part2 > 0 ? part2 : 10);
            material.SetInt("_3Slot", part3);
            material.SetInt("_4Slot", part4);
            // InverseLerp clamps to 1..999, so size runs from 0.1 to 0.45 and mass from 1 to 51;
            // 500 gives about 0.275 and 26.
            transform.localScale = Vector3.one * (Mathf.InverseLerp(1, 999, GoldVolume) * 0.35f + 0.1f);
            GetComponent<Rigidbody>().mass = Mathf.InverseLerp(1, 999, GoldVolume) * 50 + 1;

            // The offset set is chosen by the highest nonzero digit (hundreds, then tens,
            // otherwise units only), shifting the digit and comma positions for each width.
            if (part1 > 0)
            {
                material.SetFloat("_3SlotOffsetY", -0.85f);
                material.SetFloat("_3SlotOffsetX", -1.7f);
                material.SetFloat("_4SlotOffsetX", -2.3f);

                material.SetFloat("_2SlotOffsetY", -0.85f);
                material.SetFloat("_2SlotOffsetX", -1.2f);

                material.SetFloat("_4SlotOffsetY", -0.85f);

                material.SetFloat("_1SlotOffsetX", -0.7f);
                material.SetFloat("_1SlotOffsetY", -0.85f);
                material.SetFloat("_CommaSlotX", -2);
                material.SetFloat("_CommaSlotY", -0.85f);
            }
            else if (part2 > 0)
            {
                material.SetFloat("_3SlotOffsetY", -0.85f);
                material.SetFloat("_3SlotOffsetX", -1.45f);
                material.SetFloat("_4SlotOffsetX", -2.05f);

                material.SetFloat("_2SlotOffsetY", -0.85f);
                material.SetFloat("_2SlotOffsetX", -0.95f);

                material.SetFloat("_4SlotOffsetY", -0.85f);

                material.SetFloat("_1SlotOffsetX", -0.7f);
                material.SetFloat("_1SlotOffsetY", -0.85f);
                material.SetFloat("_CommaSlotX", -1.75f);
                material.SetFloat("_CommaSlotY", -0.85f);
            }
            else
            {
                material.SetFloat("_3SlotOffsetY", -0.85f);
                material.SetFloat("_3SlotOffsetX", -1.2f);
                material.SetFloat("_4SlotOffsetX", -1.8f);

                material.SetFloat("_2SlotOffsetY", -0.85f);
                material.SetFloat("_2SlotOffsetX", -0.95f);

                material.SetFloat("_4SlotOffsetY", -0.85f);

                material.SetFloat("_1SlotOffsetX", -0.7f);
                material.SetFloat("_1SlotOffsetY", -0.85f);
                material.SetFloat("_CommaSlotX", -1.5f);
                material.SetFloat("_CommaSlotY", -0.85f);
            }
        }

        /// <summary>
        /// Only the amount is stored; the digits and size come from SetGoldVolume, not from saved
        /// data.
        /// </summary>
        public List<XmlKey> Serialize()
        {
            List<XmlKey> toSave = new List<XmlKey>();
            toSave.Add(new XmlKey("GoldVolume", GoldVolume));
            return toSave;
        }

        public void AfterDeserialize()
        {
        }
    }
}
