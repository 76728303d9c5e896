/*
 * Holds two inspector-assigned lists of RepairHolder entries, for moss and for grilles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoldDigger
{
    public class MinersMossInfoSluice : MonoBehaviour
    {
        public List<RepairHolder> MinersMoss;

        public List<RepairHolder> MinersGrille;
    }
}
