/*
 * Exposes three inspector-assigned audio clips on one shared component, reached through the
 * Singleton base.
 */
using UnityEngine;

public class ClipsManager : Singleton<ClipsManager>
{
	public AudioClip OperatorMode;

	public AudioClip DriveMode;

	public AudioClip NewObjective;
}
