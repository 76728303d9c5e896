// A sample of AnimRipper's recorded curves (kept as XML in TextAssets).
public class Xmlfloat6
{
	public float f1;
	public float f2;
	public float f3;
	public float f4;
	public float f5;
	public float f6;
}
