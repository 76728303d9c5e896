/*
 * Returns the first inspector-set definition whose type matches, or null when none does.
 */
using UnityEngine;

public class HydraulicsManager : Singleton<HydraulicsManager> {
	public Hydraulics[] HydraulicsDefinitions;

    public Hydraulics GetHydraulics (HydraulicsType type) {
        foreach (Hydraulics definition in HydraulicsDefinitions)
            if (definition.Type == type)
                return definition;
        return null;
    }
}
