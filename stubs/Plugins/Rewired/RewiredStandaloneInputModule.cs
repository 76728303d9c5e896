// Stand-in for Rewired's UnityUI input module: Rewired actions send submit, cancel and move to the selected UI object.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : StandaloneInputModule
    {
        // Protected in Rewired; the game (MenuSelectController) reads it from outside.
        public Vector2 m_LastMoveVector;

        public RewiredStandaloneInputModule()
        {
            horizontalAxis = "UI_Horizontal";
            verticalAxis = "UI_Vertical";
        }

        public override void Process()
        {
            var selected = eventSystem != null && eventSystem.sendNavigationEvents ? eventSystem.currentSelectedGameObject : null;
            if (selected == null) return;
            var p = ReInput.players.Players[0];
            if (p.GetButtonDown(submitButton)) ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
            if (p.GetButtonDown(cancelButton)) ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler);
            var move = new Vector2(p.GetAxisRaw(horizontalAxis), p.GetAxisRaw(verticalAxis));
            var before = new Vector2(p.GetAxisPrev(horizontalAxis), p.GetAxisPrev(verticalAxis));
            if (move != Vector2.zero && before == Vector2.zero)
            {
                m_LastMoveVector = move;
                ExecuteEvents.Execute(selected, GetAxisEventData(move.x, move.y, 0.6f), ExecuteEvents.moveHandler);
            }
        }
    }
}
