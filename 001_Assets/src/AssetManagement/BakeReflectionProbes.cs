using System.Collections.Generic;
using UnityEngine;

// A reflection probe re-rendered at run time by ReflectionProbeManager; a render completes on the next frame.
public class BakeReflectionProbes : MonoBehaviour
{
	private static readonly List<BakeReflectionProbes> _all = new List<BakeReflectionProbes>();

	public static IEnumerable<BakeReflectionProbes> AllReflectionProbes
	{
		get { return _all; }
	}

	public float LastTimeUpdate;
	private int _renderFrame = -1;

	private void OnEnable()
	{
		_all.Add(this);
	}

	private void OnDisable()
	{
		_all.Remove(this);
	}

	public void SetCustomRuntime()
	{
		_renderFrame = Time.frameCount;
		LastTimeUpdate = Time.timeSinceLevelLoad;
	}

	public bool IsFinishedRendering()
	{
		return Time.frameCount > _renderFrame;
	}
}
