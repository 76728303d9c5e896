/*
 * Mission stage that completes when a terrain deformer reports its objective done, showing
 * progress as a percentage.
 */
using UnityEngine;

public class TerrainObjective : Objective {
  public TerrainDeformer MyTerrainDeformer;

  public TerrainObjective(Mission mission, int stage, int marker, PDAMessage message, TerrainDeformer terrainDeformer, LocalizationKey objectiveText, MachineType allowedMachine, float timeDelay = 1f) :
    base(mission, stage, marker, message, allowedMachine, false, GameplayEvent.TerrainUpdated, objectiveText, timeDelay) {
    MyTerrainDeformer = terrainDeformer;
  }

  public override void Set() {
    base.Set();
    MyMission.SetObjective(ObjectiveText, ": " + Utils.ToPct(MyTerrainDeformer.GetObjectivePct()), false);
  }

  public override bool Validate(GameplayEvent gameplayEvent) {
    // Checked on each TerrainUpdated event at the current stage; the percentage text refreshes
    // every time.
    if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent) {
      MyMission.SetObjective(ObjectiveText, ": " + Utils.ToPct(MyTerrainDeformer.GetObjectivePct()), false);
      // Completion is decided by IsObjectiveCompleted, not by the displayed percentage.
      if (MyTerrainDeformer.IsObjectiveCompleted()) {
        MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
        return true;
      }
    }

    return false;
  }
}
