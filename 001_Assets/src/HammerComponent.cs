/*
 * Hammer variant of ToolUseComponent that calls Screw whenever an attach ends; screwing itself
 * keeps the base behaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SaveSystem;
using GoldDigger;

namespace GoldDigger
{

	public class HammerComponent : ToolUseComponent
	{
		public override void Awake()
		{
			ToolTypeToUnscrew = PlayerTool.EPlayerToolType.HAMMER;
			base.Awake();
		}

		private void OnAttachEnd()
		{
			Screw();
		}

		protected override IEnumerator Screwing()
		{
			return base.Screwing();
		}
	
	}
}
