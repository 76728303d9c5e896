 /*
  * Holds a machine's pressure as a fraction from 0 to 1. Other code raises it with
  * IncreasePressure, and the driver vents it by holding the Pressure button. Crossing
  * HighPressureWarningPct upward shows a hint. Reaching 1 raises an overload once and notifies the
  * machine, and the overload clears only after pressure falls below PressureCritical. While
  * disabled, the getters return zero or false and all changes are ignored.
  */
 using System.Collections.Generic;
 using System.Linq;
 using SaveSystem;
 using UnityEngine;

 [System.Serializable]
 public class PressureController : Controller, ISerializableComponent
 {
     public float PressureCritical = 0.975f;
     public float HighPressureWarningPct = 0.8f;
     public float PressureDrainFactor = 0.1f;
     public float PressureEngineFactor = 0.005f;

     public AudioSource PressureSource;
     public AudioClip PressureClip;
     public AudioClip PressureAlarm;

     public ToggleShifter PressureButton;
     public ParticleSystem[] PressureParticles;

     float PressurePct = 0f;
     bool Overloaded = false;

     public override void Start()
     {
         if (!Enabled)
         {
             return;
         }

         // Venting particles start off, and PressureClip becomes the source clip that Update plays
         // while venting. The alarm uses PlayOneShot so it does not replace that clip.
         foreach (var p in PressureParticles)
         {
             p.enableEmission = false;
         }

         PressureSource.clip = PressureClip;
     }

     public override void Update()
     {
         if (!Enabled)
         {
             return;
         }

         bool particleEnable = false;
         if (MyMachineController.IsDriven)
         {
             if (InputManager.GetButton("Pressure"))
             {
                 // Drains PressureDrainFactor per second; with 0.1, venting from full to empty
                 // takes ten seconds.
                 DecreasePressure(Time.deltaTime * PressureDrainFactor);

                 // Effects show only while there is pressure left to release, so holding the
                 // button at zero is silent.
                 particleEnable = PressurePct > 0f;
             }
         }

         // Checking isPlaying makes Play, Stop and the button change happen only on the frame
         // venting starts or stops.
         if (particleEnable && !PressureSource.isPlaying)
         {
             PressureSource.Play();
             PressureButton.Set(true, MyMachineController);
         } 
         else if (!particleEnable && PressureSource.isPlaying)
         {
             PressureSource.Stop();
             PressureButton.Set(false, MyMachineController);
         }

         foreach (var p in PressureParticles)
         {
             p.enableEmission = particleEnable;
         }
     }

     public float GetPressurePct()
     {
         if (!Enabled)
         {
             return 0f;
         }

         return PressurePct;
     }

     public bool IsOverloaded()
     {
         if (!Enabled)
         {
             return false;
         }

         return Overloaded;
     }

     public void IncreasePressure(float value)
     {
         if (!Enabled)
         {
             return;
         }

         var PrevPressurePct = PressurePct;

         PressurePct = Mathf.Min(PressurePct + value, 1f);

         // The hint fires only on the upward crossing. From 0.7, adding 0.15 reaches 0.85 and
         // shows it, while further increases above 0.8 do not.
         if (PressurePct >= HighPressureWarningPct && PrevPressurePct < HighPressureWarningPct)
         {
             Singleton<HUD>.Instance.ShowHint("HINT_PRESSURE_HIGH");
         }

         // Mathf.Min pins pressure to exactly 1, so this equality can be reached. The Overloaded
         // flag keeps the alarm and OnPressureOverload from repeating while pressure stays full.
         if (PressurePct == 1f && !Overloaded)
         {
             Overloaded = true;

             PressureSource.PlayOneShot(PressureAlarm);
             MyMachineController.OnPressureOverload();

             Singleton<HUD>.Instance.ShowHint("HINT_PRESSURE_OVERLOAD");
         }
     }

     public void DecreasePressure(float value)
     {
         if (!Enabled)
         {
             return;
         }

         PressurePct = Mathf.Max(PressurePct - value, 0f);

         // With PressureCritical 0.975, dropping from 1 to 0.98 keeps the overload. Only after
         // pressure falls below 0.975 can a later return to 1 trigger it again.
         if (Overloaded && PressurePct < PressureCritical)
         {
             Overloaded = false;
         }
     }

     public void ClearPressure()
     {
         if (!Enabled)
         {
             return;
         }

         // Going through DecreasePressure also resets the overload flag.
         DecreasePressure(PressurePct);
     }

     // Saving
     public List<XmlKey> Serialize()
     {
         var keys = new List<XmlKey>();

         keys.Add(new XmlKey("Pressure_PressurePct", PressurePct));
         keys.Add(new XmlKey("Pressure_Overloaded", Overloaded));

         return keys;
     }

     //Loading
     public void Deserialize(List<XmlKey> data)
     {
         // Values are assigned directly, so loading a high or full pressure shows no hint and
         // raises no alarm.
         var key = data.SingleOrDefault(p => p.Key == "Pressure_PressurePct");
         if (key != null)
         {
             PressurePct = key.GetFloat();
         }

         key = data.SingleOrDefault(p => p.Key == "Pressure_Overloaded");
         if (key != null)
         {
             Overloaded = key.GetBool();
         }
     }

     public void AfterDeserialize()
     {
     }
 }
