/*
 * Drives a garage screen that cycles through a fixed set of machine models, showing a model and
 * its stats only once enough missions are completed. Next and Prev move a shared index through
 * SetMachine, which wraps it, fills the stat texts or "???", activates the matching model and
 * rebuilds a row of squares marking the unlocked and current machines. Awake fills the stat table
 * and localizes labels before the first SetMachine, and OnEnable re-applies the current machine
 * each time the menu opens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GarageMenuManager : Singleton<GarageMenuManager> {

    public List<GameObject> Machines;
    public Text Garage;
    public Text Counter;
    public List<Text> Params;
    public List<Text> Values;
    public Button NextButton;
    public Button PrevButton;
    public Button BackButton;

    private int CurrentMachineId;
    private List<List<string>> MachineParameters;
    private List<int> MachineUnlockMission;

    /// <summary>
    /// Entry i is the completed-mission count needed to unlock machine i; with 3 missions done,
    /// machines 2, 3 and 6 (needing 2, 3 and 1) are unlocked. The seven entries match the seven
    /// squares built in SetMachine.
    /// </summary>
    public GarageMenuManager () {
        MachineParameters = new List<List<string>> ();
        MachineUnlockMission = new List<int> ();
        MachineUnlockMission.Add (5);
        MachineUnlockMission.Add (4);
        MachineUnlockMission.Add (2);
        MachineUnlockMission.Add (3);
        MachineUnlockMission.Add (6);
        MachineUnlockMission.Add (10);
        MachineUnlockMission.Add (1);
    }

    public override void Awake () {
        base.Awake ();

        // Each label's current text is read as a localization key and then overwritten with its
        // localized form plus a colon, so this must run only once per label.
        Params.ForEach(p => p.text = new LocalizationKey(p.text).GetLocalized()+":");
        Garage.text = new LocalizationKey("MENU_GARAGE").GetLocalized();
        BackButton.GetComponentInChildren<Text>().text = new LocalizationKey("MENU_BUTTON_BACK").GetLocalized();

        // Only one stat list is added, so only machine 0 can show stats; higher ids fail the Count
        // check in SetMachine and show "???".
        MachineParameters.Add (HaulController.GetGarageParameters ());

        SetMachine (0);

        MenuCameraManager.SetMenuActive(gameObject, false);
    }

    private void OnEnable () {
        BackButton.Select ();
        BackButton.OnSelect (null);
        SetMachine (CurrentMachineId);
    }

    public void Back () {
        MenuCameraManager.GoToMenu (MainMenuManager.Instance.gameObject);
    }

    public void Next () {
        SetMachine (CurrentMachineId + 1);
    }

    public void Prev () {
        SetMachine (CurrentMachineId - 1);
    }

    private void SetMachine (int id) {
        // With seven machines, Prev from 0 passes -1 and lands on 6, and Next from 6 passes 7 and
        // lands on 0.
        if (id < 0)
            CurrentMachineId = id + Machines.Count;
        else
            CurrentMachineId = id % Machines.Count;

        bool unlocked = MissionManager.GetNumOfCompletedMissions () >= MachineUnlockMission[CurrentMachineId];

        for (int i = 0; i < Values.Count; i++)
            Values[i].text = unlocked && CurrentMachineId < MachineParameters.Count ? MachineParameters[CurrentMachineId][i] : "???";

        Machines.ForEach (p => p.SetActive (false));
        if (unlocked)
            Machines[CurrentMachineId].SetActive (true);

        string counterText = string.Empty;
        for (int i = 0; i < 7; i++) {
            bool unlocked_i = MissionManager.GetNumOfCompletedMissions () >= MachineUnlockMission[i];
            string color = (i == CurrentMachineId) ? "FCEA4F" : "EEEEEC";
            // The current square uses the first colour and the others the second; the last two hex
            // digits are alpha, opaque for unlocked or current machines and faint for locked ones.
            string transparency = unlocked_i || (i == CurrentMachineId) ? "FF" : "33";
            counterText += "<color=\"#" + color + transparency + "\">■</color>";
        }
        Counter.text = counterText;
    }

    private void Update () {
        if (InputManager.GetButtonDown ("Cancel"))
            Back ();
    }

    public void OnHover (BaseEventData ev) {
        PointerEventData pev = (PointerEventData) ev;
        Button foundButton = pev.pointerCurrentRaycast.gameObject.GetComponent<Button> ();

        if (foundButton == null)
            foundButton = pev.hovered[pev.hovered.Count - 1].transform.parent.gameObject.GetComponent<Button> ();

        foundButton.Select ();
        foundButton.OnSelect (ev);
    }

}
