/*
 * Base class for hand tools. Its press, release and snap hooks do nothing, and GetName returns a
 * generic key. SnapToPlayer unparents the tool and passes it to the ToolGun singleton's
 * PickObject.
 */
using UnityEngine;

public class PlayerTool : MonoBehaviour
{
	public enum EPlayerToolType
	{
		NONE,
		DRILL,
		WRENCH,
		TORCH,
		SCREWDRIVER,
		CROWBAR,
		HAMMER,
		PILLERS,
		SHOVEL
	}

	public EPlayerToolType ToolType;

	public FMODUnity.StudioEventEmitter Sound;

	public float SoundScale;

	/// <summary>
	/// Shared with subclasses. Drill sets it while its sound is releasing and clears it on restart.
	/// </summary>
	public bool _releasing;

	public virtual void SnapToPlayer()
	{
		base.transform.SetParent(null);
		Singleton<GoldDigger.ToolGun>.Instance.PickObject(base.gameObject);
	}

	public virtual string GetName()
	{
		return "CONTROLS_PLAYER_TOOLS";
	}

	public virtual void MouseLeft()
	{
	}

	public virtual void MouseLeftUp()
	{
	}

	public virtual void MouseRight()
	{
	}

	public virtual void MouseRightUp()
	{
	}

	public virtual void SnapToScrew(Vector3 rotateVec, Transform screw, float deltaangle)
	{
	}

	public virtual bool CanHide()
	{
		return true;
	}
}
