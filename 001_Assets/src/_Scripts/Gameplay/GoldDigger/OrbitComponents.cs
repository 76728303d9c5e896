/*
 * Serializable gauge pieces that the machine orbits assemble into dashboards. These are needles,
 * speed text, fuel bar, gear displays, joystick dots, two-state icons and three-state light icons.
 * The needle and fuel bar ease toward their targets each frame through Lerp on Time.deltaTime, so
 * they must be updated every frame to settle. StartProcedure jumps a piece straight to a 0 to 1
 * progress without easing, and the base version does nothing.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

namespace GoldDigger
{
    [System.Serializable]
    public class OrbitComponents
    {
        public OrbitComponents()
        {
        }
        [System.Serializable]
        public class OrbitComponent
        {
            public OrbitComponent()
            {
            }
            public virtual void StartProcedure(float progress)
            {
            }
        }

        [System.Serializable]
        public class Pointer : OrbitComponent
        {
            public Transform PointerTransform;
            public float MaxAngle;
            public float MinAngle;

            /// <summary>
            /// Eased needle position that keeps its value between calls, with 0 meaning MinAngle
            /// and 1 meaning MaxAngle.
            /// </summary>
            private float _progress;
            public Pointer()
            {
            }
            public virtual void SetAngle(float angle)
            {
                PointerTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
            }
            public virtual void SetProgress(float progress)
            {
                // Closes a deltaTime * 2 share of the gap each call. At 60 fps, easing from 0
                // toward 1 reaches about 0.033 after the first frame.
                _progress = Mathf.Lerp(_progress, progress, Time.deltaTime * 2f);
                SetAngle(Mathf.Lerp(MinAngle, MaxAngle, _progress));
            }
            public override void StartProcedure(float progress)
            {
                // Sets the eased value directly, so the needle jumps with no smoothing.
                _progress = progress;
                SetAngle(Mathf.Lerp(MinAngle, MaxAngle, _progress));
            }
        }

        [System.Serializable]
        public class Speed : OrbitComponent
        {
            public Text SpeedText;
            public Speed()
            {
            }
            public void SetSpeed(float speed)
            {
                var settings = SaveSystem.SaveManager.GetSettingsData();
                // A stored SETTINGS_UNITS of 1 converts through kmhToMph. A missing key or any
                // other value shows the raw speed.
                if (settings.HasKey("SETTINGS_UNITS") && settings.GetInt("SETTINGS_UNITS") == 1)
                {
                    SpeedText.text = string.Format("{0:00.0}", speed * GameStateManager.kmhToMph);
                }
                else
                {
                    SpeedText.text = string.Format("{0:00.0}", speed);
                }
            }
            public override void StartProcedure(float progress)
            {
                // Clamps 99.9 between 0 and progress * 100, which gives the smaller of the two.
                // Progress 0.5 shows 50.0, and progress 1 shows 99.9.
                SpeedText.text = string.Format("{0:00.0}", Mathf.Clamp(99.9f, 0f, progress * 100f));
            }
        }
        [System.Serializable]
        public class OilPressure : Pointer
        {
            public OilPressure()
            {
            }
        }
        [System.Serializable]
        public class Fuel : OrbitComponent
        {
            public float progress;
            public Slider FuelSlider;
            public Image FuelBackground;
            public Color RedColor = new Color(1f, 0f, 0f);
            public Color OrangeColor = new Color(0.98039216f, 0.7137255f, 0.09019608f);
            public Fuel()
            {
            }
            public void SetValue(float val)
            {
                // Eases at deltaTime * 0.5, slower than the needle, and sends the eased value, not
                // the target, to the slider.
                progress = Mathf.Lerp(progress, val, Time.deltaTime * 0.5f);
                UpdateFuelState(progress);
            }
            public void SetValue(FuelController val)
            {
                SetValue(val.GetTankPct());
            }
            public void UpdateFuelState(float pct)
            {
                FuelSlider.value = pct;
                // Above 0.12 the bar is orange. Strictly between 0.10 and 0.12 it blends from red
                // to orange, so 0.11 is halfway. Any other value, exactly 0.12 included, is red.
                if (pct > 0.12f)
                {
                    FuelBackground.color = OrangeColor;
                }
                else
                {
                    if (pct < 0.12f && pct > 0.10f)
                    {
                        FuelBackground.color = Color.Lerp(RedColor, OrangeColor, Mathf.InverseLerp(0.10f, 0.12f, pct));
                    }
                    else
                    {
                        FuelBackground.color = RedColor;
                    }
                }
            }
            public override void StartProcedure(float progress)
            {
                UpdateFuelState(progress);
            }
        }

        [System.Serializable]
        public class GearPickup : OrbitComponent
        {
            /// <summary>
            /// Image 0 is the reverse marker. Images 1 and up are gear bars.
            /// </summary>
            public List<GameObject> GearboxImages;
            private int lastGear;
            public GearPickup()
            {
            }
            public void Update(int gear)
            {
                // Gear 3 lights bars 1 to 3. Gear -1 lights only the reverse image. Gear 0 lights
                // nothing.
                GearboxImages[0].SetActive(gear == -1);

                for (int i = 1; i < GearboxImages.Count; i++)
                {
                    GearboxImages[i].SetActive(gear != 0 && !(i > gear));
                }
            }
            /// <summary>
            /// In neutral, pushing forward while not rolling back shows the last stored gear.
            /// Pulling back while not rolling forward shows reverse. Otherwise the real gear is
            /// shown and stored.
            /// </summary>
            public void Update(MachineController myController)
            {
                int gear = 0;
                if (myController.Gear == 0 && InputManager.GetAxis("Vertical") > 0.1f && myController.GetVelocityNotABS() >= 0f)
                {
                    // This branch only reads lastGear, so the value stored by an earlier frame
                    // survives.
                    gear = lastGear;
                }
                else
                {
                    if (myController.Gear == 0 && InputManager.GetAxis("Vertical") < -0.1f && myController.GetVelocityNotABS() <= 0f)
                    {
                        gear = -1;
                        lastGear = gear;
                    }
                    else
                    {
                        gear = myController.Gear;
                        lastGear = gear;
                    }
                }

                GearboxImages[0].SetActive(gear == -1);

                for (int i = 1; i < GearboxImages.Count; i++)
                {
                    GearboxImages[i].SetActive(gear != 0 && !(i > gear));
                }
            }
        }

        [System.Serializable]
        public class Gear : OrbitComponent
        {
            public Text GearText;
            public Text NeturalText;
            public Gear()
            {
            }
            public void Update(MachineController machine)
            {
                UpdateGear(machine.Gear);
            }
            public void UpdateGear(int gear)
            {
                // Shows half the absolute gear with one decimal, and the letter carries the
                // direction. Gear 3 shows 1.5 D, and gear -4 shows 2.0 R.
                GearText.text = string.Format("{0:0.0}", Mathf.Abs((float)gear / 2f));

                if (gear == 0)
                {
                    NeturalText.text = "N";
                }
                else
                {
                    if (gear > 0)
                    {
                        NeturalText.text = "D";
                    }
                    else
                    {
                        if (gear < 0)
                        {
                            NeturalText.text = "R";
                        }
                    }
                }
            }
            public override void StartProcedure(float progress)
            {
                // Progress 0 gives gear -5 (2.5 R), 0.5 gives gear 0 (0.0 N), and 1 gives gear 5
                // (2.5 D).
                UpdateGear(Mathf.RoundToInt(Mathf.Lerp(-5, 5, progress)));
            }
        }

        [System.Serializable]
        public class Joystick : OrbitComponent
        {
            public Transform JoystickDot;
            public Vector2 MaxTransform;
            public Joystick()
            {
            }
            public void SetTransform(float x, float y)
            {
                // Inputs in -1 to 1 scale to MaxTransform. The single-axis setters set the other
                // axis to zero.
                JoystickDot.localPosition = new Vector3(x * MaxTransform.x, y * MaxTransform.y, 0f);
            }
            public void SetTransformY(float y)
            {
                JoystickDot.localPosition = new Vector3(0f, y * MaxTransform.y, 0f);
            }
            public void SetTransformX(float x)
            {
                JoystickDot.localPosition = new Vector3(x * MaxTransform.x, 0f, 0f);
            }
        }

        [System.Serializable]
        public class Icon : OrbitComponent
        {
            public Image IconOn;
            public Image IconOff;
            public Icon()
            {
            }
            /// <summary>
            /// Both images are null-checked here, so an icon with only one image works.
            /// StartProcedure does not check, so it needs both.
            /// </summary>
            public void Set(bool enabled)
            {
                if (IconOn != null)
                {
                    IconOn.enabled = enabled;
                }
                if (IconOff != null)
                {
                    IconOff.enabled = !enabled;
                }
            }
            public override void StartProcedure(float progress)
            {
                IconOn.enabled = true;
                IconOff.enabled = false;
            }
        }
        [System.Serializable]
        public class Lights : OrbitComponent
        {
            public Image Disabled;
            public Image Normal;
            public Image Long;
            public Lights()
            {
            }
            /// <summary>
            /// 0 shows Disabled, 1 Normal and 2 Long, and any other value hides all three. The
            /// orbits use this overload for the check-engine light.
            /// </summary>
            public void Set(int l)
            {
                Disabled.enabled = (l == 0);
                Normal.enabled = (l == 1);
                Long.enabled = (l == 2);
            }
            public void Set(LightsController l)
            {
                // Off shows Disabled. On shows Long when long lights are on and Normal otherwise.
                Disabled.enabled = !l.SwitchedOn;
                Normal.enabled = (l.SwitchedOn && !l.LongLightsOn); ;
                Long.enabled = (l.SwitchedOn && l.LongLightsOn);
            }
        }
    }
}
