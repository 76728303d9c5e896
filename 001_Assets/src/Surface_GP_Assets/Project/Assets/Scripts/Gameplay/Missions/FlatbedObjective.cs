/*
 * Mission stage that completes when the quest transport bed reports its tracked object put on the
 * pickup.
 */
using GoldDigger;
using UnityEngine;

public class FlatbedObjective : Objective {
  private string ObjectiveAppend;

  private GameObject ObjectToPick;

  public FlatbedObjective(Mission mission, int stage, int marker, PDAMessage message, GameObject objectToPick, bool allowedOperator, LocalizationKey objectiveText, string objectiveAppend, float timeDelay = 1f) :
    base(mission, stage, marker, message, MachineType.Any, allowedOperator, GameplayEvent.PutOnPickup, objectiveText, timeDelay) {
    ObjectiveAppend = objectiveAppend;
    ObjectToPick = objectToPick;
  }

  public override void Set() {
    base.Set();
    MyMission.SetObjective(ObjectiveText, ObjectiveAppend, false);
    // Without a quest transport bed the stage is skipped with a warning rather than left
    // unfinishable.
    if (TransportBed.QuestInstance != null) {
      // Tells the bed which object to watch; Validate compares against it.
      TransportBed.QuestInstance.TrackedObject = ObjectToPick;
      return;
    }
    Debug.LogWarning("FlatbedObjective quest but no TransportBed in " + Stage);
    MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
  }

  public override bool Validate(GameplayEvent gameplayEvent) {
    // The tracked object must still be ObjectToPick, so loading a different object does not count.
    if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent && TransportBed.QuestInstance != null && TransportBed.QuestInstance.TrackedObject == ObjectToPick) {
      if (AllowedMachineType != MachineType.Any && AllowedMachineType != Singleton<Player>.Instance.GetControlledMachine().Type) {
        return false;
      }
      MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
      return true;
    }

    return false;
  }
}
