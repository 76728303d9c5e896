public enum StopEngineCause
{
	Operator,
	NoFuel,
	FuseBlown,
	BatteryDown
}
