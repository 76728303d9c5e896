// What a shifter moves: its transform's position or its rotation.
public enum TransformType
{
	Position,
	Rotation
}
