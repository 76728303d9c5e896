// Who steers a machine. InputManager enables the ride maps for Controller, which is the driver's seat.
public enum SteeringMode
{
	Driver,
	Operator,
	Controller = Driver
}
