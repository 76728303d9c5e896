public enum DamageSource
{
	Fall,
	Electro,
	Radiation,
	Fire
}
