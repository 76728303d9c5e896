/*
 * Base mission stage: Set shows the marker and message and triggers immediate checks, while
 * Validate moves the mission to the next stage when the expected event arrives at the current
 * stage. Subclasses override both to add progress text and conditions.
 */
using UnityEngine;

public class Objective {
  public Mission MyMission;

  public int Stage;

  public int MarkerNumber;

  public PDAMessage Message;

  public MachineType AllowedMachineType;

  public GameplayEvent ObjectiveEvent;

  public LocalizationKey ObjectiveText;

  public float TimeDelayToNextStage;

  public GameObject CheckOnSet;

  public Objective(Mission mission, int stage, int marker, PDAMessage message, MachineType allowedMachineType, bool allowedOperator, GameplayEvent objectiveEvent, LocalizationKey objectiveText, float timeDelay = 1f) {
    MyMission = mission;
    Stage = stage;
    MarkerNumber = marker;
    Message = message;
    AllowedMachineType = allowedMachineType;
    ObjectiveEvent = objectiveEvent;
    ObjectiveText = objectiveText;
    TimeDelayToNextStage = timeDelay;
  }

  public virtual void Set() {
    // Negative marker numbers, such as -1, clear the mission marker.
    if (MarkerNumber >= 0) {
      MyMission.SetMarker(MarkerNumber);
    } else {
      MyMission.ClearMarker();
    }
    // Messages without an objective line are not shown.
    if (Message != null && Message.ObjectiveLine != null) {
      Message.Show();
    }
    // Delay-only stages have no outside event, so they are checked as soon as they are set.
    if (ObjectiveEvent == GameplayEvent.DelayOnly) {
      Validate(GameplayEvent.DelayOnly);
    }
    if (CheckOnSet) {
      // SendMessage calls CheckObjective on the object's components, passing this stage's event.
      CheckOnSet.SendMessage("CheckObjective", ObjectiveEvent);
    }
  }

  public virtual bool Validate(GameplayEvent gameplayEvent) {
    if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent) {
      // Any accepts every machine; otherwise the player must control a machine of exactly that
      // type.
      if (AllowedMachineType != MachineType.Any && (Singleton<Player>.Instance.GetControlledMachine() == null || AllowedMachineType != Singleton<Player>.Instance.GetControlledMachine().Type)) {
        return false;
      }
      MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
      return true;
    }

    return false;
  }
}
