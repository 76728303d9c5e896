// Kinds of machine (MachineController.Type, Trailer.MyMachineType, objective filters, map icons); None (0) means unset.
public enum MachineType
{
	None,
	Any,
	Pickup,
	Loader,
	Excavator,
	MobileWashplant,
	DozerDrilling,
	Moxy,
	FrankensteinExcavartor
}
