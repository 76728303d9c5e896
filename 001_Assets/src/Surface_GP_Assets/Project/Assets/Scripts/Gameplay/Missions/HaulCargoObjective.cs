/*
 * Mission stage that completes once the haul controller's cargo mass reaches a required tonnage.
 */
using UnityEngine;

public class HaulCargoObjective : Objective {
  public HaulController MyHaulController;

  private int ObjectsRequired;

  public HaulCargoObjective(Mission mission, int stage, int marker, PDAMessage message, HaulController haulController, int objectsRequired, LocalizationKey objectiveText, MachineType allowedMachine, float timeDelay = 1f) :
    base(mission, stage, marker, message, allowedMachine, false, GameplayEvent.DelayOnly, objectiveText, timeDelay) {
    MyHaulController = haulController;
    ObjectsRequired = objectsRequired;
  }

  public override void Set() {
    // With DelayOnly, base Set calls Validate immediately, so a load already heavy enough advances
    // the stage at once.
    base.Set();
    MyMission.SetObjective(ObjectiveText, ": " + MyHaulController.GetCargoMassInTons() + "/" + ObjectsRequired + "t", false);
  }

  public override bool Validate(GameplayEvent gameplayEvent) {
    if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent) {
      MyMission.SetObjective(ObjectiveText, ": " + MyHaulController.GetCargoMassInTons() + "/" + ObjectsRequired + "t", false);
      // Example: 12 tons against 10 required shows ": 12/10t" and advances; 9 tons shows ": 9/10t"
      // and waits for another DelayOnly event.
      if (MyHaulController.GetCargoMassInTons() >= ObjectsRequired) {
        MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
        return true;
      }
    }

    return false;
  }
}
