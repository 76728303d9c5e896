/*
 * Mission stage that completes when an ObjectiveContainer is emptied, showing how many objects
 * have been taken out, such as ": 3/5". Its MiniMarkers are enabled while the stage is active and
 * disabled on completion.
 */
using UnityEngine;

public class RemoveObjective : Objective {
    public ObjectiveContainer MyObjectiveContainer;

    private MiniMarker[] Objects;

    private int ObjectsNum;

    public RemoveObjective(Mission mission, int stage, int marker, PDAMessage message, ObjectiveContainer objectiveContainer, MiniMarker[] objects, LocalizationKey objectiveText, MachineType allowedMachine, float timeDelay = 1f) :
        base(mission, stage, marker, message, allowedMachine, false, GameplayEvent.ObjectInOrOut, objectiveText, timeDelay) {
        MyObjectiveContainer = objectiveContainer;
        // Objects must not be null, since its length sets the total.
        Objects = objects;
        ObjectsNum = Objects.Length;
    }

    public override void Set() {
        base.Set();
        // The removed count is total minus inside, clamped at zero: 5 total with 2 inside shows
        // 3/5; 7 inside shows 0/5.
        var num = Mathf.Max(ObjectsNum - MyObjectiveContainer.GetNumberOfObjectsInside(), 0);
        MyMission.SetObjective(ObjectiveText, ": " + num + "/" + ObjectsNum, false);
        if (Objects != null)
            foreach (var t in Objects)
                t.Enable();
    }

    public override bool Validate(GameplayEvent gameplayEvent) {
        if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent) {
            var num = Mathf.Max(ObjectsNum - MyObjectiveContainer.GetNumberOfObjectsInside(), 0);
            MyMission.SetObjective(ObjectiveText, ": " + num + "/" + ObjectsNum, false);
            // Completion needs an empty container, not just the displayed count reaching the
            // total.
            if (MyObjectiveContainer.GetNumberOfObjectsInside() == 0) {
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
