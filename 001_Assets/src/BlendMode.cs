// The Standard shader's rendering modes, set by Utils.SetupMaterialWithBlendMode.
public enum BlendMode
{
	Opaque,
	Cutout,
	Fade,
	Transparent
}
