// Positions of the gear lever: the three neutral slots (left, middle, right), the five gears and reverse.
public enum GearboxGear
{
	NeutralL,
	NeutralM,
	NeutralR,
	One,
	Two,
	Three,
	Four,
	Five,
	Reverse
}
