 /*
  * Drives a vehicle's headlights, high beams, emission-lit lamp meshes, emergency lights, reverse
  * and stop lights, and reverse beeper each frame from the machine's battery, engine, gear and
  * brake state. Start caches each light's inspector intensity. While the lights are switched on
  * and powered, Update rescales that intensity by battery voltage over 14.4. SwitchLights, bound
  * to the Lights button, cycles off, normal and high beam. Only SwitchedOn is saved.
  */
 using System.Collections.Generic;
 using System.Linq;
 using UnityEngine;
 using SaveSystem;

 [System.Serializable]
 public class LightsController : Controller, ISerializableComponent
 {
    public ToggleShifter LightsButton;
    public Light[] Lights;
    public Light[] LongLights;
    public GameObject[] EmergencyLights;

    public EmissionVehicleLight[] ReverseLights;
    public EmissionVehicleLight[] StopLights;
    public EmissionVehicleLight[] NormalLights;
    public EmissionVehicleLight[] LongEmissionLights;

    public AudioSource ReverseBeeper;

    public bool SwitchedOn = false;
    public bool LongLightsOn = false;

    private AudioSource ButtonSource;

    private float[] _LightsIntensity;
    private float[] _LongLightsIntensity;

    /// <summary>
    /// A lamp mesh whose material emission is set to Color scaled by battery voltage. A materialId
    /// of -1 targets the renderer's main material; any other value indexes its materials array.
    /// </summary>
    [System.Serializable]
    public class EmissionVehicleLight
    {
        public MeshRenderer Mesh;
        public Color Color;
        public float MaxEmissionValue = 1;

        public int materialId = -1;

        public void Enable(float batteryVoltage)
        {
            if (!Mesh)
                return;
            if (materialId == -1)
            {
                Mesh.material.globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
                // Mathf.Lerp clamps its factor to 0..1. With MaxEmissionValue 1, 7.2 V gives 0.5,
                // and anything at or above 14.4 V gives the full MaxEmissionValue. The result is
                // converted to gamma space before it scales Color.
                var target = Mathf.Lerp(0f, MaxEmissionValue, batteryVoltage / 14.4f);
                var _EmissionColor = Color * Mathf.LinearToGammaSpace(target);
                Mesh.material.SetColor("_EmissionColor", _EmissionColor);
            }
            else
            {
                Mesh.materials[materialId].globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
                var target = Mathf.Lerp(0f, MaxEmissionValue, batteryVoltage / 14.4f);
                var _EmissionColor = Color * Mathf.LinearToGammaSpace(target);
                Mesh.materials[materialId].SetColor("_EmissionColor", _EmissionColor);
            }
        }

        public void Disable()
        {
            if (!Mesh)
                return;
            if (materialId == -1)
            {
                // Marks the material as emitting black and zeroes its emission colour.
                Mesh.material.globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
                Mesh.material.SetColor("_EmissionColor", Color.black);
            }
            else
            {
                Mesh.materials[materialId].globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
                Mesh.materials[materialId].SetColor("_EmissionColor", Color.black);
            }
        }
    }

    public override void Start()
    {
        if (!Enabled)
        {
            return;
        }

        // Intensities are read once here, before Update starts overwriting them, and serve as the
        // full-voltage maximum. Update indexes these arrays, so it relies on Start having run.
        _LightsIntensity = new float[Lights.Length];
        for (int i = 0; i < Lights.Length; i++)
        {
            Lights[i].gameObject.SetActive(false);
            _LightsIntensity[i] = Lights[i].GetComponent<Light>().intensity;
        }

        _LongLightsIntensity = new float[LongLights.Length];
        for (int i = 0; i < LongLights.Length; i++)
        {
            LongLights[i].gameObject.SetActive(false);
            _LongLightsIntensity[i] = LongLights[i].GetComponent<Light>().intensity;
        }

        foreach (var light in EmergencyLights)
        {
            light.SetActive(false);
        }

        // The button sound is optional; SwitchLights plays it only when this source was found.
        if (LightsButton.ShifterTransform != null)
        {
            ButtonSource = LightsButton.ShifterTransform.GetComponent<AudioSource>();
        }
    }
         
    public override void Update()
    {
        if (!Enabled)
        {
            return;
        }

        // Input is read only while the machine is controlled, but every light below is still
        // updated each frame.
        if (MyMachineController.IsControlled())
        {
            if (InputManager.GetButtonDown("Lights"))
            {
                SwitchLights();
            }
        }

        var hasPower = MyMachineController.Battery.IsBatteryReady();
        var isEngineStarted = MyMachineController.IsEngineStarted;

        for (int i = 0; i < Lights.Length; i++)
        {
            // Normal and long lights are exclusive: normal lights show only when switched on,
            // powered and not on high beam.
            Lights[i].gameObject.SetActive(SwitchedOn && hasPower && LongLightsOn == false);
            if (SwitchedOn && hasPower && LongLightsOn == false)
            {
                Lights[i].GetComponent<Light>().intensity = Mathf.Lerp(0f, _LightsIntensity[i], MyMachineController.Battery.Voltage / 14.4f);
            }

        }

        for (int i = 0; i < LongLights.Length; i++)
        {
            LongLights[i].gameObject.SetActive(SwitchedOn && hasPower && LongLightsOn);
            if (SwitchedOn && hasPower && LongLightsOn)
            {
                LongLights[i].intensity = Mathf.Lerp(0f, _LongLightsIntensity[i], MyMachineController.Battery.Voltage / 14.4f);
            }
        }

        foreach (var l in LongEmissionLights)
        {
            if (SwitchedOn && hasPower && LongLightsOn)
            {
                l.Enable(MyMachineController.Battery.Voltage);
            }
            else
            {
                l.Disable();
            }
        }

        // When high beam is on with power, normal emission lights are left untouched and keep
        // whatever state they last had.
        if (!LongLightsOn || !hasPower)
        {
            foreach (var l in NormalLights)
            {
                if (SwitchedOn && hasPower)
                {
                    l.Enable(MyMachineController.Battery.Voltage);
                }
                else
                {
                    l.Disable();
                }
            }
        }

        // Emergency lights follow the engine alone, independent of the lights switch and the
        // battery.
        foreach (var l in EmergencyLights)
        {
            l.SetActive(isEngineStarted);
        }

        foreach (var l in ReverseLights)
        {
            // Reverse lights depend only on a negative gear, not on power or the lights switch.
            if (MyMachineController.Gear < 0)
            {
                l.Enable(MyMachineController.Battery.Voltage);
            }
            else
            {
                l.Disable();
            }
        }

        foreach (var l in StopLights)
        {
            if (isEngineStarted && MyMachineController.IsBreaking && hasPower)
            {
                l.Enable(MyMachineController.Battery.Voltage);
            }
            else
            {
                l.Disable();
            }
        }

        if (ReverseBeeper != null)
        {
            // Play and Stop are called only when the gear direction changes. With the engine off
            // the beeper is muted rather than stopped, so it can keep playing silently.
            if (!ReverseBeeper.isPlaying && MyMachineController.Gear < 0)
            {
                ReverseBeeper.Play();
            }
            else if (ReverseBeeper.isPlaying && MyMachineController.Gear >= 0)
            {
                ReverseBeeper.Stop();
            }

            ReverseBeeper.mute = !isEngineStarted;
        }
    }

    public bool IsOn()
    {
        return SwitchedOn;
    }

    // Saving
    public List<XmlKey> Serialize()
    {
        var keys = new List<XmlKey>();

        // Only SwitchedOn is stored; LongLightsOn keeps whatever value it has across a load.
        keys.Add(new XmlKey("Lights_SwitchedOn", SwitchedOn));

        return keys;
    }

    public XmlBase SerializeToXmlBase()
    {
        return null;
    }

    //Loading
    public void Deserialize(List<XmlKey> data)
    {
        var key = data.SingleOrDefault(p => p.Key == "Lights_SwitchedOn");
        if (key != null)
        {
            SwitchedOn = key.GetBool();
        }
    }

    public void AfterDeserialize()
    {
    }

    public void DeserializeToBase(XmlBase data)
    {
    }

    public void SwitchLights()
    {
        // Trace: from off, a press switches on the normal beam, sets the button and plays its
        // sound. A second press turns on high beam if any LongLights exist, without touching the
        // button. A third press turns everything off. With no LongLights it simply toggles on and
        // off.
        if (!LongLightsOn && SwitchedOn && LongLights.Length > 0)
        {
            LongLightsOn = true;
        }
        else
        {
            LongLightsOn = false;
            SwitchedOn = !SwitchedOn;
            LightsButton.Set(SwitchedOn, MyMachineController);
            if (ButtonSource != null)
            {
                ButtonSource.Play();
            }
        }
    }
}
