/*
 * Fades a machine's ordinary renderers to see-through and puts its CheckAndRepair parts into check
 * mode. The Player drives this through its DetectiveModeObjects list, which this component joins
 * while enabled. On exit, the renderers fade back in before the parts restore their prompts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DetectiveMode : MonoBehaviour
{
	List<Renderer> _allRenderers;
	CheckAndRepair[] _allRepeair;
	private void Awake()
	{
		_allRenderers = new List<Renderer>();
		_allRepeair = GetComponentsInChildren<CheckAndRepair>();
		foreach (var item in GetComponentsInChildren<Renderer>())
		{
			// Renderers that belong to CheckAndRepair parts are left opaque so that those parts
			// stand out.
			if (item.GetComponent<CheckAndRepair>() == null)
			{
				_allRenderers.Add(item);
			}
		}
	}

	private void OnEnable()
	{
		Singleton<Player>.Instance.DetectiveModeObjects.Add(this);
	}

	private void OnDisable()
	{
		// The Player instance may already be gone when this runs, hence the check.
		if (Singleton<Player>.Instance)
		{
			Singleton<Player>.Instance.DetectiveModeObjects.Remove(this);
		}
		
	}

	internal void EnterDetectiveMode()
	{
		foreach (Renderer r in _allRenderers)
		{
			Material m = r.material;
			Utils.SetupMaterialWithBlendMode(m, BlendMode.Transparent);
			Utils.SetMaterialAlpha(m, 0.2f);
		}
		foreach (CheckAndRepair c in _allRepeair)
		{
			c.EnterDetectiveMode();
		}
	}


	internal void ExitDetectiveMode()
	{
		StartCoroutine(ExitSmooth());
	}

	IEnumerator ExitSmooth()
	{
		float _alpha = 0.2f;
		// Alpha rises by one per second from 0.2, so the fade takes about 0.8 s; the parts leave
		// detective mode only after it ends.
		while (_alpha<1f)
		{
			_alpha += Time.deltaTime;
			foreach (Renderer r in _allRenderers)
			{
				Material m = r.material;
				Utils.SetMaterialAlpha(m, _alpha);
			}
			yield return null;
		}
		foreach (Renderer r in _allRenderers)
		{
			Material m = r.material;
			Utils.SetupMaterialWithBlendMode(m, BlendMode.Opaque);
			Utils.SetMaterialAlpha(m, 1);
		}
		foreach (CheckAndRepair c in _allRepeair)
		{
			c.ExitDetectiveMode();
		}
	}

}
