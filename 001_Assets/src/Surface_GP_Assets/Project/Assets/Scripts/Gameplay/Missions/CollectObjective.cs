/*
 * Mission stage that completes once an ObjectiveContainer holds enough objects, showing progress
 * such as ": 2/5" in the objective text. Optional MiniMarker objects are enabled while the stage
 * is active and disabled when it completes.
 */
using UnityEngine;

public class CollectObjective : Objective {
    public ObjectiveContainer MyObjectiveContainer;

    private MiniMarker[] Objects;

    private int ObjectsNum;

    /// <summary>
    /// The count comes from the marker array, so objects must not be null here.
    /// </summary>
    public CollectObjective(Mission mission, int stage, int marker, PDAMessage message, ObjectiveContainer objectiveContainer, MiniMarker[] objects, LocalizationKey objectiveText, MachineType allowedMachine, float timeDelay = 1f) :
        base(mission, stage, marker, message, allowedMachine, false, GameplayEvent.ObjectInOrOut, objectiveText, timeDelay) {
        MyObjectiveContainer = objectiveContainer;
        Objects = objects;
        ObjectsNum = Objects.Length;
    }

    /// <summary>
    /// Leaves Objects null, so marker enabling and disabling is skipped.
    /// </summary>
    public CollectObjective(Mission mission, int stage, int marker, PDAMessage message, ObjectiveContainer objectiveContainer, int objectsNum, LocalizationKey objectiveText, MachineType allowedMachine, float timeDelay = 1f) :
        base(mission, stage, marker, message, allowedMachine, false, GameplayEvent.ObjectInOrOut, objectiveText, timeDelay) {
        MyObjectiveContainer = objectiveContainer;
        ObjectsNum = objectsNum;
    }

    public override void Set() {
        base.Set();
        MyMission.SetObjective(ObjectiveText, ": " + MyObjectiveContainer.GetNumberOfObjectsInside() + "/" + ObjectsNum, false);
        if (Objects != null)
            foreach (var t in Objects)
                t.Enable();
    }

    /// <summary>
    /// Only ObjectInOrOut events at the current stage count; the text is refreshed on each one.
    /// </summary>
    public override bool Validate(GameplayEvent gameplayEvent) {
        if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent) {
            MyMission.SetObjective(ObjectiveText, ": " + MyObjectiveContainer.GetNumberOfObjectsInside() + "/" + ObjectsNum, false);
            // With ObjectsNum 3, the stage advances when the container reports 3 or more; with 0
            // it completes on the first event.
            if (MyObjectiveContainer.GetNumberOfObjectsInside() >= ObjectsNum) {
                if (Objects != null)
                    foreach (var t in Objects)
                        t.Disable();
                MyMission.GoToStage(Stage + 1, TimeDelayToNextStage, true);
                return true;
            }
        }

        return false;
    }
}
