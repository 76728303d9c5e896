/*
 * Holds a dirt fill level as a 0..1 target volume for derived classes, plus lock flags, a volume
 * event and the child skinned mesh found in Awake.
 */
using UnityEngine;

public class DirtBase : MonoBehaviour
{
    protected float _currvolume;
    protected float _targetvolume;

    public bool Locked = false;
    public bool Locked2 = false;

    public delegate void Wysyp(float volume);
    public Wysyp WysypEvent;

    protected SkinnedMeshRenderer _myMesh;

    public float Volume
    {
        get
        {
            return _targetvolume;
        }
    }

    private void Awake()
    {
        _myMesh = GetComponentInChildren<SkinnedMeshRenderer>();
    }
    public void SetDirtVolume(float volume)
    {
        _targetvolume = volume;
        // For example, 1.3 becomes 1.
        _targetvolume = Mathf.Clamp01(_targetvolume);
    }
}
