/*
 * Title menu. Awake refreshes the text of the width-fitting children. Start gives the first button
 * focus and sets up the cursor. The remaining methods start a new game, load a checkpoint, or open
 * the options or credits window. Back is empty, so escape cannot close this menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GoldDigger
{
	public class MainMenu : MenuObject 
	{
		public MenuObject OptionsWindow;
		public MenuObject CreditsWindow;
		public Button SaveButton;
		public string DefaultScene = "ALLOTMENT I";

		public MainMenu()
		{

		}

		public override void Awake()
		{
			base.Awake();
			// Includes inactive children, so hidden entries are sized too.
			ChangeWidthLikeChildren[] changers = GetComponentsInChildren<ChangeWidthLikeChildren>(true);
			foreach (ChangeWidthLikeChildren item in changers)
			{
				item.UpdateText();
			}
		}

		public override void Start()
		{
			base.Start();
			Button button = GetComponentInChildren<Button>();
			
			if(button != null)
			{
				button.Select();
				// Calling OnSelect as well as Select makes the button show its highlighted state
				// straight away.
				button.OnSelect(null);
			}
            
			// Uses menu cursor handling only when a cursor manager exists and the menu opens on
			// awake. Otherwise it shows the cursor and confines it to the window directly.
			if(CursorManager.IsInstanced() && MenuManager.Instance.ShowOnAwake)
			{
				CursorManager.Instance.SetCursorMenu(true);
			}
			else
			{
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.Confined;
            }
		}

		public override void Hide()
		{
			base.Hide();
		}
        public override void Show(bool selectFirst)
        {
            CursorManager.Instance.SetCursorMenu(true);
            base.Show(selectFirst);
			if (SaveButton) {
				CheckpointManager cpm = SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance as CheckpointManager;
				// Save is only clickable when the checkpoint manager reports saving is possible.
				SaveButton.interactable = cpm.CheckCanSave();
			}
        }

        public override void Back(bool escape = false){}

		public void NewGame()
		{
			// Turns on the "Walk" input map before the mission scenes start loading in a
			// coroutine, with DefaultScene as the starting scene.
			InputManager.EnableMap("Walk", true, false);
			StartCoroutine(LevelLoadingManager.Instance.LoadMission("Build_Stream_Main", 0.25f, DefaultScene));
			CursorManager.Instance.SetCursorMenu(false);
		}

		public void Load()
		{
			if (SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.IsInstanced()) {
				CheckpointManager cpm = SaveSystem.Singleton<SaveSystem.CheckPointManagerBase>.Instance as CheckpointManager;
				cpm.RequestLoad();
			}
			CursorManager.Instance.SetCursorMenu(false);
		}

		public void Options()
		{
			OptionsWindow.Show(true);
		}

		public void Credits()
		{
			CreditsWindow.Show(true);
		}


	}
}
