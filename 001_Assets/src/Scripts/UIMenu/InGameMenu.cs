/*
 * Pause menu over gameplay. Show blocks all input and switches the cursor to menu mode. Back
 * undoes this: it unblocks input, hides the background, refreshes the player input state and
 * leaves cursor menu mode. Load and BackToMainMenu both close the menu through Back before acting.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.SceneManagement;

namespace GoldDigger
{
	public class InGameMenu : MenuObject
	{
		public override void Back(bool escape = false)
		{
			InputManager.SetAllInputBlocked(false);
			base.Back(escape);
			MenuManager.Instance.SetBackgroundVisible(false);
			InputManager.UpdatePlayerState();
            CursorManager.Instance.SetCursorMenu(false);
        }

		public override void Hide()
		{
			base.Hide();
		}

		public void Load()
		{
			if (SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.IsInstanced()) {
				CheckpointManager cpm = SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance as CheckpointManager;
				// A load is only requested when a checkpoint manager exists. The menu closes in
				// either case.
				cpm.RequestLoad();
			}
			Back();
        }

		public override void Show(bool selectFirst)
		{
			base.Show(selectFirst);
			InputManager.SetAllInputBlocked(true);
            CursorManager.Instance.SetCursorMenu(true);
        }

        public void BackToMainMenu()
        {
            // Closes the menu first, so input and cursor are restored before the scene switch.
            Back(false);
            SceneManager.LoadScene("Main_Menu_Scene");
        }
	}
}
