using System;

// A footstep sound parameter, raised when the ground's physic material is one of MaterialNames.
[Serializable]
public class Footstep
{
	public string[] MaterialNames = new string[0];
	public string ParameterName;
}
