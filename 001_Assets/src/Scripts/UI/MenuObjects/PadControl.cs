/*
 * Settings panel for choosing a layout, Default, A or B, for each of twelve control contexts,
 * drawn on a picture of the connected gamepad. Each MenuNavigationBar holds a layout index;
 * highlighting or changing a bar goes through LoadMap(GameObject), which turns the bar's object
 * name into a map name and has CurrentPad draw that map and layout. Show loads saved layouts into
 * the bars, Apply writes them back under keys made of the map name plus CurrentLayout, and
 * BackToDefaults resets bars without saving. The Move coroutines slide the panel in and out over
 * one unscaled second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.Utils.Classes.Data;

namespace GoldDigger
{
    public class PadControl : MenuObject
    {
        /// <summary>
        /// Layout selectors holding indices 0 to 2 into IntToLayout's names; LoadMap(GameObject)
        /// picks a bar by its GameObject name, which must match a case there.
        /// </summary>
        public MenuNavigationBar Walk;
        public MenuNavigationBar Pickup;
        public MenuNavigationBar Excavator;
        public MenuNavigationBar ExcavatorDig;
        public MenuNavigationBar Panning;
        public MenuNavigationBar Loader;
        public MenuNavigationBar Picking;
        public MenuNavigationBar Dozer;
        public MenuNavigationBar Moxy;
        public MenuNavigationBar Drill;
        public MenuNavigationBar FrankDrive;
        public MenuNavigationBar FrankDig;
        /// <summary>
        /// OnControllerChange enables one of XboxPad, PS4Pad or XboxOne and stores it in
        /// CurrentPad, which LoadMap draws on.
        /// </summary>
        public PadButtonsInfo XboxPad;
        public PadButtonsInfo PS4Pad;
        public PadButtonsInfo XboxOne;
        public PadButtonsInfo SteamPad;
        public PadButtonsInfo CurrentPad;
        public Image ExcavatorImage;
        public Image Blur;
        public GameObject ObjectToMove;
        public AnimationCurve MoveCurve;
        public MenuObject PadControll;

        /// <summary>
        /// Last map and layout drawn, so a controller switch can redraw the same view on the new
        /// pad picture; starts at Walk with Default.
        /// </summary>
        string lastMapName = "Walk";
        string lastLayoutName = "Default";

        public override void Awake()
        {
            base.Awake();
            // Subscribes first, then runs the handler once so a joystick already connected gets
            // the right pad picture.
            Singleton<InputManager>.Instance.onUsedControllerChange += OnControllerChange;
            OnControllerChange(ControllerType.Joystick);
        }
        public override void Start()
        {
            base.Start();
            // Highlighting a bar previews its current layout; changing its value previews the new
            // one and marks the panel as having unsaved changes.
            Walk.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Pickup.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Excavator.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Panning.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Picking.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Loader.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            ExcavatorDig.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Dozer.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Moxy.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Drill.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            FrankDrive.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            FrankDig.GetComponent<BoldTextButton>().OnHighlight += OnHighLight;
            Walk.Changed += OnValueChanged;
            Pickup.Changed += OnValueChanged;
            Excavator.Changed += OnValueChanged;
            ExcavatorDig.Changed += OnValueChanged;
            Panning.Changed += OnValueChanged;
            Picking.Changed += OnValueChanged;
            Loader.Changed += OnValueChanged;
            Dozer.Changed += OnValueChanged;
            Moxy.Changed += OnValueChanged;
            Drill.Changed += OnValueChanged;
            FrankDrive.Changed += OnValueChanged;
            FrankDig.Changed += OnValueChanged;
        }
        public void OnHighLight(BoldTextButton btn)
        {
            LoadMap(btn.gameObject);
        }
        public void OnValueChanged(MenuNavigationBar bar)
        {
            LoadMap(bar.gameObject);
            Changed = true;
        }

        /// <summary>
        /// Most object names pass through as map names, but Panning and Picking become GoldPanning
        /// and GoldPicking to match their save keys; a name with no case draws nothing.
        /// </summary>
        public void LoadMap(GameObject obj)
        {
            switch (obj.name)
            {
                case "PickupRide":
                    LoadMap(obj.name, IntToLayout(Pickup.GetValueInt()));
                    break;
                case "Walk":
                    LoadMap(obj.name, IntToLayout(Walk.GetValueInt()));
                    break;
                case "ShovelRide":
                    LoadMap(obj.name, IntToLayout(Excavator.GetValueInt()));
                    break;
                case "ShovelDig":
                    LoadMap(obj.name, IntToLayout(ExcavatorDig.GetValueInt()));
                    break;
                case "Panning":
                    LoadMap("GoldPanning", IntToLayout(Panning.GetValueInt()));
                    break;
                case "Picking":
                    LoadMap("GoldPicking", IntToLayout(Picking.GetValueInt()));
                    break;
                case "LoaderRide":
                    LoadMap(obj.name, IntToLayout(Loader.GetValueInt()));
                    break;
                case "DozerRide":
                    LoadMap(obj.name, IntToLayout(Dozer.GetValueInt()));
                    break;
                case "MoxyRide":
                    LoadMap(obj.name, IntToLayout(Moxy.GetValueInt()));
                    break;
                case "DozerDrillRide":
                    LoadMap(obj.name, IntToLayout(Drill.GetValueInt()));
                    break;
                case "FrankensteinRide":
                    LoadMap(obj.name, IntToLayout(FrankDrive.GetValueInt()));
                    break;
                case "FrankensteinDig":
                    LoadMap(obj.name, IntToLayout(FrankDig.GetValueInt()));
                    break;
            }
        }

        public override void Show(bool selectFirst)
        {
            base.Show(selectFirst);
            // Changed is cleared after loading the saved values, so the panel opens with no
            // pending edits.
            LoadValues();
            Changed = false;
            if (ExcavatorImage != null)
            {
                // Dims the excavator image to about 37% opacity and shows the blur; Hide and the
                // slide-back coroutines restore both.
                ExcavatorImage.color = new Color(1, 1, 1, 0.3725490f);
            }
            if (Blur != null)
            {
                Blur.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Slides ObjectToMove from its local origin to 650 units left. Unscaled time keeps it
        /// moving while timeScale is 0, and clamping makes the last frame land exactly on
        /// MoveCurve(1); with a linear curve, time 0.5 gives x = -325.
        /// </summary>
        public IEnumerator MoveToLeft()
        {
            float time = 0;

            while (time < 1)
            {
                time += Time.unscaledDeltaTime;
                time = Mathf.Clamp01(time);
                ObjectToMove.transform.localPosition = Vector3.Lerp(Vector3.zero, Vector3.left * 650, MoveCurve.Evaluate(time));

                yield return new WaitForEndOfFrame();
            }
        }

        public IEnumerator MoveToRightAndBack()
        {
            float time = 0;

            while (time < 1)
            {
                time += Time.unscaledDeltaTime;
                time = Mathf.Clamp01(time);
                ObjectToMove.transform.localPosition = Vector3.Lerp(Vector3.left * 650, Vector3.zero, MoveCurve.Evaluate(time));

                yield return new WaitForEndOfFrame();
            }

            if (ExcavatorImage != null)
            {
                ExcavatorImage.color = new Color(1, 1, 1, 1);
            }
            if (Blur != null)
            {
                Blur.gameObject.SetActive(false);
            }
            // Calls the base Hide and Back directly, skipping this class's Hide override; image
            // and blur were already restored above.
            base.Hide();
            base.Back(false);
        }

        /// <summary>
        /// Same slide back as MoveToRightAndBack, but ends by opening the PadControll menu with its
        /// first item selected instead of going back.
        /// </summary>
        public IEnumerator MoveToRightAndPadControll()
        {
            float time = 0;

            while (time < 1)
            {
                time += Time.unscaledDeltaTime;
                time = Mathf.Clamp01(time);
                ObjectToMove.transform.localPosition = Vector3.Lerp(Vector3.left * 650, Vector3.zero, MoveCurve.Evaluate(time));

                yield return new WaitForEndOfFrame();
            }

            if (ExcavatorImage != null)
            {
                ExcavatorImage.color = new Color(1, 1, 1, 1);
            }
            if (Blur != null)
            {
                Blur.gameObject.SetActive(false);
            }
            base.Hide();
            PadControll.Show(true);
        }
        public override void Hide()
        {
            // Undoes Show's dimming and blur before the base hide.
            if (ExcavatorImage != null)
            {
                ExcavatorImage.color = new Color(1, 1, 1, 1);
            }
            if (Blur != null)
            {
                Blur.gameObject.SetActive(false);
            }
            base.Hide();
        }
        public override void Apply()
        {
            // Writes every bar's layout name under its map key, saves the settings and clears
            // Changed.
            SaveSystem.SaveData save = SaveSystem.SaveManager.GetSettingsData();
            save.SetString("PickupRideCurrentLayout", IntToLayout(Pickup.GetValueInt()));
            save.SetString("ShovelRideCurrentLayout", IntToLayout(Excavator.GetValueInt()));
            save.SetString("ShovelDigCurrentLayout", IntToLayout(ExcavatorDig.GetValueInt()));
            save.SetString("GoldPanningCurrentLayout", IntToLayout(Panning.GetValueInt()));
            save.SetString("GoldPickingCurrentLayout", IntToLayout(Picking.GetValueInt()));
            save.SetString("LoaderRideCurrentLayout", IntToLayout(Loader.GetValueInt()));
            save.SetString("WalkCurrentLayout", IntToLayout(Walk.GetValueInt()));
            save.SetString("DozerRideCurrentLayout", IntToLayout(Dozer.GetValueInt()));
            save.SetString("MoxyRideCurrentLayout", IntToLayout(Moxy.GetValueInt()));
            save.SetString("DozerDrillRideCurrentLayout", IntToLayout(Drill.GetValueInt()));
            save.SetString("FrankensteinRideCurrentLayout", IntToLayout(FrankDrive.GetValueInt()));
            save.SetString("FrankensteinDigCurrentLayout", IntToLayout(FrankDig.GetValueInt()));
            save.Save();

            Changed = false;
        }

        /// <summary>
        /// Sets every bar to 0, the Default layout, regardless of saved data; nothing is written
        /// until Apply runs.
        /// </summary>
        public override void BackToDefaults()
        {
            SetValueToSlider(Pickup, "PickupRideCurrentLayout", setDefault: true);
            SetValueToSlider(Excavator, "ShovelRideCurrentLayout", setDefault: true);
            SetValueToSlider(ExcavatorDig, "ShovelDigCurrentLayout", setDefault: true);
            SetValueToSlider(Panning, "GoldPanningCurrentLayout", setDefault: true);
            SetValueToSlider(Picking, "GoldPickingCurrentLayout", setDefault: true);
            SetValueToSlider(Loader, "LoaderRideCurrentLayout", setDefault: true);
            SetValueToSlider(Walk, "WalkCurrentLayout", setDefault: true);
            SetValueToSlider(Dozer, "DozerRideCurrentLayout", setDefault: true);
            SetValueToSlider(Moxy, "MoxyRideCurrentLayout", setDefault: true);
            SetValueToSlider(Drill, "DozerDrillRideCurrentLayout", setDefault: true);
            SetValueToSlider(FrankDrive, "FrankensteinRideCurrentLayout", setDefault: true);
            SetValueToSlider(FrankDig, "FrankensteinDigCurrentLayout", setDefault: true);
        }

        public void LoadValues()
        {
            SetValueToSlider(Pickup, "PickupRideCurrentLayout");
            SetValueToSlider(Excavator, "ShovelRideCurrentLayout");
            SetValueToSlider(ExcavatorDig, "ShovelDigCurrentLayout");
            SetValueToSlider(Panning, "GoldPanningCurrentLayout");
            SetValueToSlider(Picking, "GoldPickingCurrentLayout");
            SetValueToSlider(Loader, "LoaderRideCurrentLayout");
            SetValueToSlider(Walk, "WalkCurrentLayout");
            SetValueToSlider(Dozer, "DozerRideCurrentLayout");
            SetValueToSlider(Moxy, "MoxyRideCurrentLayout");
            SetValueToSlider(Drill, "DozerDrillRideCurrentLayout");
            SetValueToSlider(FrankDrive, "FrankensteinRideCurrentLayout");
            SetValueToSlider(FrankDig, "FrankensteinDigCurrentLayout");
        }

        /// <summary>
        /// Reads the settings data fresh on each call; a stored name goes through LayoutToInt,
        /// while a missing key or setDefault gives 0.
        /// </summary>
        public void SetValueToSlider(MenuNavigationBar slider, string keyValue, bool setDefault = false)
        {
            SaveSystem.SaveData save = SaveSystem.SaveManager.GetSettingsData();

            if (save.HasKey(keyValue) && !setDefault)
            {
                slider.SetValue(LayoutToInt(save.GetString(keyValue)));
            }
            else
            {
                slider.SetValue(0);
            }
        }

        /// <summary>
        /// Index of name in Default, A, B, so A gives 1; FindIndex returns -1 for any other string,
        /// including a differently cased one.
        /// </summary>
        public static int LayoutToInt(string name)
        {
            List<string> LayoutName = new List<string>() {"Default", "A", "B" };
            return LayoutName.FindIndex(p => p == name);
        }
        /// <summary>
        /// Inverse of LayoutToInt: 2 gives B; an index outside 0 to 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string IntToLayout(int i)
        {
            string[] LayoutName = { "Default", "A", "B" };
            return LayoutName[i];
        }


        public void OnControllerChange(ControllerType controllerType)
        {
            // Reacts only to a joystick present at InputManager.LastID; a switch to keyboard or
            // mouse leaves the current pad picture as it is.
            if (controllerType == ControllerType.Joystick && ReInput.players.Players[0].controllers.GetController(ControllerType.Joystick, InputManager.LastID) != null)
            {
                string controllerName = ReInput.players.Players[0].controllers.GetController(ControllerType.Joystick, InputManager.LastID).name;

                // PS4 and Xbox One controllers get their own pictures; any other joystick falls
                // back to XboxPad.
                if (InputManager.IsPS4Controller())
                {
                    XboxPad.gameObject.SetActive(false);
                    XboxOne.gameObject.SetActive(false);
                    PS4Pad.gameObject.SetActive(true);
                    CurrentPad = PS4Pad;
                }
                else if (InputManager.IsXboxOneController())
                {
                    XboxPad.gameObject.SetActive(false);
                    XboxOne.gameObject.SetActive(true);
                    PS4Pad.gameObject.SetActive(false);
                    CurrentPad = XboxOne;
                }
                else
                {               
                    XboxPad.gameObject.SetActive(true);
                    XboxOne.gameObject.SetActive(false);
                    PS4Pad.gameObject.SetActive(false);
                    CurrentPad = XboxPad;
                    
                }

                // Redraws the last viewed map so the newly shown pad matches what was on screen.
                LoadMap(lastMapName, lastLayoutName);
            }
        }

        /// <summary>
        /// Both highlight and controller-change previews end here, which records the pair for the
        /// next OnControllerChange.
        /// </summary>
        public void LoadMap(string map, string layout)
        {
            CurrentPad.LoadMap(map, layout);
            lastMapName = map;
            lastLayoutName = layout;
        }
        public override void Back(bool escape = false)
        {
            base.Back(escape);
        }
    }
}
