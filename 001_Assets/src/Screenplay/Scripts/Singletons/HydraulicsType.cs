// The hydraulic sound set of a moving part (HydraulicsManager.HydraulicsDefinitions); None plays none.
public enum HydraulicsType
{
	None,
	Excavator,
	Loader,
	Dozer,
	DumpTruck
}
