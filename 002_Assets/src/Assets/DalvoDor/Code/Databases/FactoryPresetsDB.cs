/*
 * Declares a serializable database of EGPreset entries; it adds nothing to EGDatabase.
 */
using UnityEngine;

namespace DalvoDor.EGSystem
{
    [System.Serializable]
    public class FactoryPresetsDB : EGDatabase<EGPreset>
    {
    }
}
