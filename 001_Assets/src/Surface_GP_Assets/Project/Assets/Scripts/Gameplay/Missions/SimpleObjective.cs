/*
 * Mission stage that adds a fixed append string to its objective text and otherwise relies on the
 * base event, stage and machine checks.
 */
using UnityEngine;

public class SimpleObjective : Objective {
  private string ObjectiveAppend;

  public SimpleObjective(Mission mission, int stage, int marker, PDAMessage message, MachineType allowedMachine, bool allowedOperator,
      GameplayEvent objectiveEvent, LocalizationKey objectiveText, string objectiveAppend, float timeDelay = 1f) : base(mission, stage,
      marker, message,
      allowedMachine,
      allowedOperator,
      objectiveEvent, objectiveText,
      timeDelay) {
    ObjectiveAppend = objectiveAppend;
  }

  public override void Set() {
    base.Set();
    // Runs after base Set, so the text follows any immediate delay-only completion.
    MyMission.SetObjective(ObjectiveText, ObjectiveAppend, false);
  }
}
