/*
 * Raises and lowers a water body by moving its local Y between MaxDepth and 0. Rain from the
 * weather engine adds depth, while a pickable-layer object inside the trigger, or rain itself,
 * turns on draining. When the surface sinks to MaxDepth, the box collider is switched off, and it
 * is switched back on once the level rises again.
 */
using GoldDigger;
using SaveSystem;
using DalvoDor.EGSystem;
using UnityEngine;

public partial class Pond : MonoBehaviour, ISerializableComponent
{
    public EGEngine EgEngine;
    private EGWeatherModule _weatherModule;
    private int _pickableLayer;
    public float MaxDepth = -2;
    public float CurrDepth;
    public float DrainingSpeed = 1;

    public float RainSpeed = 0.1f;
    private BoxCollider _myBox;
    private float _maxvolume;
    private float _currvolume;
    private float _flatsurface;

    public bool _drainingWater = false;

    public float ItsRainy;

    // Use this for initialization
    private void Awake()
    {
        _pickableLayer = LayerMask.NameToLayer("Pickable");
        if (EgEngine == null)
        {
            EgEngine = GameObject.FindObjectOfType<EGEngine>();
        }
        if (EgEngine != null)
        {
            _weatherModule = EgEngine.WeatherModule;
        }


        _myBox = GetComponent<BoxCollider>();
        // The volume is the bounds' X by Y area times MaxDepth, and the current volume starts
        // full.
        _maxvolume = _myBox.bounds.size.x * _myBox.bounds.size.y * MaxDepth;

        // Area that the drain rate is divided by, so larger pools drain more slowly in depth
        // terms.
        _flatsurface = _myBox.bounds.size.x * _myBox.bounds.size.y;
        _currvolume = _maxvolume;
    }

    private void Update()
    {
        bool rain = EgEngine != null && EgEngine.LoadedPreset.WeatherNow.PrecipitationIntensity > 0;
        if (_drainingWater || rain)
        {
            // For example, bounds of 4 by 2 give an area of 8, so a DrainingSpeed of 1 lowers the
            // level by 0.125 per second. With rain intensity 1 and a RainSpeed of 0.1, the net
            // change is -0.025 per second.
            CurrDepth -= Time.deltaTime * DrainingSpeed / _flatsurface;
            if (rain)
            {

                CurrDepth += Time.deltaTime * RainSpeed * EgEngine.LoadedPreset.WeatherNow.PrecipitationIntensity;

            }
            ItsRainy = EgEngine != null ? EgEngine.LoadedPreset.WeatherNow.PrecipitationIntensity : 0f;
            // This test runs before the clamp. Any drain to or past MaxDepth turns the collider
            // off, and the clamp then holds the level at MaxDepth, so it stays off until rain
            // lifts the level.
            if (CurrDepth <= MaxDepth && _myBox.enabled)
            {
                _myBox.enabled = false;
            }
            else if (CurrDepth > MaxDepth && !_myBox.enabled)
            {
                _myBox.enabled = true;
            }

            // Never above 0, so the surface never rises past the transform's parent-space origin.
            CurrDepth = Mathf.Clamp(CurrDepth, MaxDepth, 0);

            Vector3 v = transform.localPosition;
            v.y = CurrDepth;
            transform.localPosition = v;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == _pickableLayer)
        {
            // One flag covers all pickables, so the first pickable to leave stops draining even if
            // another is still inside.
            _drainingWater = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == _pickableLayer)
        {
            _drainingWater = false;
        }
    }

    public void AfterDeserialize()
    {
    }
}
