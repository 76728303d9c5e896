// What a haul box is filled with (OreDefinition picks the prefab).
public enum OreType
{
	Dirt,
	Gold,
	Magnetite
}
