/*
 * Pairs a MissionNumber with a Sprite as a serializable entry.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionScreen
{
	public MissionNumber Mission;

	public Sprite Screen;
}
