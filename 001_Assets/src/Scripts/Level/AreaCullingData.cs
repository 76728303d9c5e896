using System;

// One culling band: objects of size MinSize..MaxSize are drawn up to MaxDistance.
[Serializable]
public class AreaCullingData
{
	public float MinSize;
	public float MaxSize;
	public float MaxDistance;

	public AreaCullingData(float minSize, float maxSize, float maxDistance)
	{
		MinSize = minSize;
		MaxSize = maxSize;
		MaxDistance = maxDistance;
	}
}
