/*
 * Mission stage that completes when the gravity gun picks up one specific object.
 */
using UnityEngine;

public class PickObjective : Objective {
  private string ObjectiveAppend;

  private GameObject ObjectToPick;

  public PickObjective(Mission mission, int stage, int marker, PDAMessage message, GameObject objectToPick, bool allowedOperator, LocalizationKey objectiveText, string objectiveAppend, float timeDelay = 1f) :
    base(mission, stage, marker, message, MachineType.Any, allowedOperator, GameplayEvent.ObjectPicked, objectiveText, timeDelay) {
    ObjectiveAppend = objectiveAppend;
    ObjectToPick = objectToPick;
  }

  public override void Set() {
    base.Set();
    // ObjectiveAppend is a fixed string appended to the objective text.
    MyMission.SetObjective(ObjectiveText, ObjectiveAppend, false);
  }

  public override bool Validate(GameplayEvent gameplayEvent) {
    // Requires the gravity gun to hold ObjectToPick when the ObjectPicked event arrives, so
    // picking any other object is ignored.
    if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent && Singleton<GravityGun>.Instance.PickedObject == ObjectToPick) {
      // AllowedMachineType is Any unless changed after construction, since the constructor passes
      // MachineType.Any.
      if (AllowedMachineType != MachineType.Any && AllowedMachineType != Singleton<Player>.Instance.GetControlledMachine().Type) {
        return false;
      }
      MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
      return true;
    }

    return false;
  }
}
