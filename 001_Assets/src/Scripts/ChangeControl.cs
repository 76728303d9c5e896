/*
 * Lets one binding row wait for the next key, mouse or pad input and write it into the player's
 * Rewired controller maps. A click on the row fires OnBClick, fetches the keyboard, mouse and (if
 * a pad is connected) joystick maps, and turns on Listen. Update then waits until the submit input
 * is released before it polls devices through ListenForKey. A hit stores the polled element and
 * stops listening, and OnChanged fires a short time later. The owner then calls Replace(), which
 * swaps the stored element into the map for this action and pole and clears the same action from
 * the other of keyboard and mouse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI; 
using Rewired;
using System;

public class ChangeControl : MonoBehaviour
{
    /// <summary>
    /// Which side of the action this row edits; it becomes the assignment's axis contribution and
    /// selects which existing mapping is replaced.
    /// </summary>
    public Pole IsPositive = Pole.Positive;
    /// <summary>
    /// When true only the joystick is polled, otherwise keyboard and mouse.
    /// </summary>
    public bool CheckPad = false;
    public bool Listen = false;

    /// <summary>
    /// Rewired action and map names; keyboard and mouse maps are always fetched with the "Default"
    /// layout, and LayoutName is used only for the joystick map.
    /// </summary>
    public string actionName = "Horizontal";
    public string mapName = "Walk";
    public string LayoutName = "Default";

    public Action<ChangeControl> OnChanged = null;
    public Action<ChangeControl> OnBClick = null;

    /// <summary>
    /// Filled in the order keyboard, mouse, joystick, and later indexed by (int)ControllerType, so
    /// the slots must line up with Rewired's ControllerType values. The joystick slot stays unset
    /// if no pad was connected at click time.
    /// </summary>
    Rewired.ControllerMap [] map = new ControllerMap[3];

    /// <summary>
    /// Frames to skip before polling; it only counts down once the submit axis has dropped below 1,
    /// so the press that opened listening is not captured.
    /// </summary>
    int WaitSome = 1;

    bool _waitForAUP = false;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => { OnButtonClick(); });
    }

    void Update()
    {
        if (Listen)
        {
            // Example: WaitSome is 1 at click. While UI_Submit is still held at 1 nothing changes;
            // on the first released frame it drops to 0, and polling starts the frame after.
            if (WaitSome > 0 && ReInput.players.Players[0].GetAxis("UI_Submit") < 1f)
                WaitSome--;
            else if (WaitSome <= 0)
            {
                ListenForKey();
            }
        }
    }

    public void OnButtonClick()
    {
        if (OnBClick != null)

            OnBClick.Invoke(this);

        // The maps are fetched fresh on every click so Replace edits whatever maps the player
        // currently has loaded.
        map[0] = Rewired.ReInput.players.Players[0].controllers.maps.GetMap(ControllerType.Keyboard, ReInput.players.Players[0].controllers.Keyboard.id, mapName, "Default");
        map[1] = Rewired.ReInput.players.Players[0].controllers.maps.GetMap(ControllerType.Mouse, ReInput.players.Players[0].controllers.Mouse.id, mapName, "Default");

        if (ReInput.players.Players[0].controllers.joystickCount > 0)
            map[2] = Rewired.ReInput.players.Players[0].controllers.maps.GetMap(ControllerType.Joystick, InputManager.LastID, mapName, LayoutName);

        // Resetting the counter here makes every new listen wait for the submit release again.
        WaitSome = 1;
        Listen = true;

    }


    /// <summary>
    /// Stops listening after 10 seconds of unscaled time, so it also counts while the game's time
    /// scale is zero.
    /// </summary>
    IEnumerator MaxListenTime()
    {
        float delayTime = 10;
        while (delayTime > 0)
        {
            yield return null;
            delayTime -= Time.unscaledDeltaTime;
        }
        StopListening();
    }

    /// <summary>
    /// Polls once per frame while Listen is set. Each successful poll overwrites the stored info,
    /// so when several devices report input in the same frame, the last one checked (mouse button
    /// on keyboard/mouse rows, joystick button on pad rows) is kept.
    /// </summary>
    public void ListenForKey()
    {
        if (CheckPad == false)
        {
            Rewired.ControllerPollingInfo info = ReInput.controllers.polling.PollControllerForFirstAxis(ControllerType.Keyboard, ReInput.players.Players[0].controllers.Keyboard.id);
            // Both the success flag and the element type are checked, so an axis poll only accepts
            // axis elements and a button poll only buttons.
            if (info.success && info.elementType == ControllerElementType.Axis)
            {
                LastControlerPolledInfo = info;
                _LastControllerType = ControllerType.Keyboard;
                StopListening();
            }
            info = ReInput.controllers.polling.PollControllerForFirstAxis(ControllerType.Mouse, ReInput.players.Players[0].controllers.Mouse.id);
            if (info.success && info.elementType == ControllerElementType.Axis)
            {
                LastControlerPolledInfo = info;
                _LastControllerType = ControllerType.Mouse;
                StopListening();
            }
            info = ReInput.controllers.polling.PollControllerForFirstButton(ControllerType.Keyboard, ReInput.players.Players[0].controllers.Keyboard.id);
            if (info.success && info.elementType == ControllerElementType.Button)
            {
                LastControlerPolledInfo = info;
                _LastControllerType = ControllerType.Keyboard;
                StopListening();
            }

            info = ReInput.controllers.polling.PollControllerForFirstButton(ControllerType.Mouse, ReInput.players.Players[0].controllers.Mouse.id);
            if (info.success && info.elementType == ControllerElementType.Button)
            {
                LastControlerPolledInfo = info;
                _LastControllerType = ControllerType.Mouse;
                StopListening();
            }
        }
        else
        {
            Rewired.ControllerPollingInfo info = ReInput.controllers.polling.PollControllerForFirstAxis(ControllerType.Joystick, InputManager.LastID);
            if (info.success && info.elementType == ControllerElementType.Axis)
            {
                LastControlerPolledInfo = info;
                _LastControllerType = ControllerType.Joystick;
                StopListening();
            }
            info = ReInput.controllers.polling.PollControllerForFirstButton(ControllerType.Joystick, InputManager.LastID);
            if (info.success && info.elementType == ControllerElementType.Button)
            {
                LastControlerPolledInfo = info;
                _LastControllerType = ControllerType.Joystick;
                StopListening();
            }
        }
    }

    /// <summary>
    /// Clearing Listen ends polling at once; the callback is deferred by DelayExit.
    /// </summary>
    void StopListening()
    {
        Listen = false;
        StartCoroutine(DelayExit());
    }

    IEnumerator DelayExit()
    {
        // A 0.2 second wait in unscaled time, so it still elapses in a paused menu, before
        // OnChanged notifies the owner.
        float delayTime = 0.2f;
        while (delayTime > 0)
        {
            yield return null;
            delayTime -= Time.unscaledDeltaTime;
        }

        if (OnChanged != null)
            OnChanged.Invoke(this);
    }

    /// <summary>
    /// Each branch writes the new assignment, then checks it for conflicts; on a conflict, clashing
    /// assignments are removed and the assignment is written again.
    /// </summary>
    public void Replace(ControllerPollingInfo info, ControllerType controller)
    {

        ActionElementMap act = GetActionElementMap(controller, actionName, IsPositive);
        // No existing mouse mapping for this action and pole: the mapping is taken from the
        // keyboard instead and deleted there, so the binding moves across devices and keeps its
        // ids in the new assignment.
        if (act == null && controller == ControllerType.Mouse)
        {
            act = GetActionElementMap(ControllerType.Keyboard, actionName, IsPositive);

            if (act != null)
                map[(int)ControllerType.Keyboard].DeleteElementMap(act.id);

            map[(int)controller].ReplaceOrCreateElementMap(GetElementAssigment(act, info));
            if (map[(int)controller].DoesElementAssignmentConflict(GetActionElementMap(controller, actionName, IsPositive)))
            {
                map[(int)controller].RemoveElementAssignmentConflicts(GetActionElementMap(controller, actionName, IsPositive));
                map[(int)controller].ReplaceOrCreateElementMap(GetElementAssigment(act, info));
            }
        }
        else if (act == null && controller == ControllerType.Keyboard)
        {
            act = GetActionElementMap(ControllerType.Mouse, actionName, IsPositive);
            
            if (act != null)
                map[(int)ControllerType.Mouse].DeleteElementMap(act.id);

            map[(int)controller].ReplaceOrCreateElementMap(GetElementAssigment(act, info));
            if (map[(int)controller].DoesElementAssignmentConflict(GetActionElementMap(controller, actionName, IsPositive)))
            {
                map[(int)controller].RemoveElementAssignmentConflicts(GetActionElementMap(controller, actionName, IsPositive));
                map[(int)controller].ReplaceOrCreateElementMap(GetElementAssigment(act, info));
            }
        }
        else
        {

            // The existing mapping on the same device is deleted, then recreated from the polled
            // element with the old action and map ids.
            if (act != null)
                map[(int)controller].DeleteElementMap(act.id);

            map[(int)controller].ReplaceOrCreateElementMap(GetElementAssigment(act, info));
            if (map[(int)controller].DoesElementAssignmentConflict(GetActionElementMap(controller, actionName, IsPositive)))
            {
                map[(int)controller].RemoveElementAssignmentConflicts(GetActionElementMap(controller, actionName, IsPositive));
                map[(int)controller].ReplaceOrCreateElementMap(GetElementAssigment(act, info));
            }

            // After a keyboard or mouse rebind, any leftover mapping for the same action and pole
            // on the other device is removed, so only one of the two holds it.
            if (controller == ControllerType.Keyboard && GetActionElementMap(ControllerType.Mouse, actionName, IsPositive) != null)
            {
                act = GetActionElementMap(ControllerType.Mouse, actionName, IsPositive);
                map[(int)ControllerType.Mouse].DeleteElementMap(act.id);
            }
            else if (controller == ControllerType.Mouse && GetActionElementMap(ControllerType.Keyboard, actionName, IsPositive) != null)
            {
                act = GetActionElementMap(ControllerType.Keyboard, actionName, IsPositive);
                map[(int)ControllerType.Keyboard].DeleteElementMap(act.id);
            }

        }

    }

    /// <summary>
    /// Builds the assignment from two sources: ids and invert come from the existing mapping when
    /// there is one, otherwise the action id is looked up by actionName with invert off. Axis range
    /// and element come from the polled input, e.g. a polled negative axis pole gives
    /// AxisRange.Negative.
    /// </summary>
    public ElementAssignment GetElementAssigment(ActionElementMap act, ControllerPollingInfo info)
    {
        ElementAssignment assigment = new ElementAssignment();
        if (act != null)
        {
            assigment.actionId = act.actionId;
            assigment.elementMapId = act.id;
            assigment.invert = act.invert;
        }
        else
        {
            assigment.actionId = ReInput.mapping.GetAction(actionName).id;
            assigment.invert = false;
        }
        assigment.axisContribution = IsPositive;
        assigment.axisRange = (info.axisPole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative);
        assigment.elementIdentifierId = info.elementIdentifierId;
        assigment.keyboardKey = info.keyboardKey;

        // Anything that is not an axis is written as a button assignment.
        assigment.type = info.elementType == ControllerElementType.Axis ? ElementAssignmentType.Axis : ElementAssignmentType.Button;

        return assigment;
    }
    /// <summary>
    /// Returns the first mapping of the action whose axis contribution equals the pole, or null. A
    /// missing map, such as the unset joystick slot, throws inside the try, and that is logged and
    /// also returns null.
    /// </summary>
    public ActionElementMap GetActionElementMap(ControllerType controller, string actionName, Pole pole)
    {
        try {
            foreach (ActionElementMap aem in map[(int)controller].GetElementMapsWithAction(actionName))
            {
                if (aem.axisContribution == pole)
                {
                    return aem;
                }

            }
        }
        catch(Exception) {
            Debug.Log("error");
        }
        return null;
    }

    //Replace current binding with listened button
    public void Replace()
    {
        Replace(LastControlerPolledInfo, _LastControllerType);
    }

    public ControllerPollingInfo LastControlerPolledInfo;
    ControllerType _LastControllerType = ControllerType.Keyboard;
}
