/*
 * Two serializable databases that each hold EGPreset entries: one for user presets and one for
 * working copies.
 */
namespace DalvoDor.EGSystem
{
    using UnityEngine;

    [System.Serializable]
    public class UserPresetsDB : EGDatabase<EGPreset>
    {

    }

    [System.Serializable]
    public class WorkCopyPresetsDB : EGDatabase<EGPreset>
    {

    }
}
