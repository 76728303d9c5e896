/*
 * Sleep menu that advances the in-game clock and applies it to the EGEngine day cycle. Submit
 * skips one hour and Morning skips to the next 6:00; each then autosaves through the checkpoint
 * manager and closes. The engine is looked up lazily on the first Show or SetHour.
 */
using DalvoDor.EGSystem;
using UnityEngine;

namespace GoldDigger
{
		public class SleepGUI : ShopGUI
		{
				private EGEngine egEngine;

				public override void Show()
				{
						if (egEngine == null)
						{
								egEngine = FindObjectOfType<EGEngine>();
						}
						base.Show();
				}

				public override void Submit()
				{
						var timeNow = Singleton<GameStateManager>.Instance.GameTime % 24;

						SetHour(timeNow + 1);
						Singleton<GameStateManager>.Instance.GameTime++;
						((SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance as CheckpointManager)).Autosave(true);
						base.Submit();
				}

				public void Morning()
				{
						var timeTo = 6f;
						var timeNow = Singleton<GameStateManager>.Instance.GameTime % 24;

						SetHour(6);
						// After 6 the clock moves to 6 the next day: at 22 it adds 24 - 16 = 8, at
						// 3 it adds 3, and at exactly 6 it adds nothing.
						if (timeNow > timeTo)
						{
								Singleton<GameStateManager>.Instance.GameTime += 24 - (timeNow - timeTo);
						}
						else
						{
								Singleton<GameStateManager>.Instance.GameTime += timeTo - timeNow;
						}
						var _normalizedTime = Singleton<GameStateManager>.Instance.GameTime % 24;
						SetHour(_normalizedTime);
						((SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance as CheckpointManager)).Autosave(true);
						base.Submit();
				}

				public void SetHour(float normalizedTime)
				{
						if (!egEngine)
						{
								egEngine = FindObjectOfType<EGEngine>();
						}

						egEngine.LoadedPreset.CycleStartTime = normalizedTime;	
						egEngine.InitLogics();
				}
		}
}
