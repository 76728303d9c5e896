/*
 * Mission stage that fades the screen out or in and completes on the matching FadedOut or FadedIn
 * event raised when the fade finishes.
 */
using System;

public class FadeObjective : Objective {
    public FadeObjective(Mission mission, int stage, int marker, GameplayEvent objectiveEvent, Action offScreenAction) :
        base(mission, stage, marker, null, MachineType.Any, false, objectiveEvent, null, 0f) {
        OffScreenAction = offScreenAction;
    }

    private Action OffScreenAction;

    public override void Set() {
        base.Set();
        if (ObjectiveEvent == GameplayEvent.FadedOut) {
            // HUD and pause requests use the "Fade" key, which the fade-in branch releases.
            Singleton<PauseManager>.Instance.SetHUDHidden(true, "Fade");
            Singleton<PauseManager>.Instance.SetGamePaused(true, "Fade", -1f);
            Singleton<Utils>.Instance.FadeScreen(Fade.Out, 2f, () => { Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FadedOut, null, null, new object[0]); });
        }
        else if (ObjectiveEvent == GameplayEvent.FadedIn) {
            // Runs while the screen is still dark, so scene changes stay hidden; it must not be
            // null on this path.
            OffScreenAction();
            Singleton<Utils>.Instance.FadeScreen(Fade.In, 2f, () => {
                // The raised event equals ObjectiveEvent, so base Validate can advance the stage.
                Singleton<MissionManager>.Instance.OnGameplayEvent(GameplayEvent.FadedIn, null, null, new object[0]);
                Singleton<PauseManager>.Instance.SetHUDHidden(false, "Fade");
                Singleton<PauseManager>.Instance.SetGamePaused(false, "Fade", -1f);
            });
        }
    }
}
