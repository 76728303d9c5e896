/*
 * Actions for the play menu. New game and free mode both show the loading screen, switch input to
 * the Walk map, hide the menu cursor and have LevelLoadingManager load a mission together with
 * DefaultScene. The two differ only in MissionDemo.ShouldRunDemo. Other actions return to scene
 * index 0 or close the in-game menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GoldDigger
{
    public class MenuPlay : MenuObject
    {
        public MenuObject NewGameScreen;
        public string DefaultScene = "ALLOTMENT I";

        public void NewGame()
        {
            MissionDemo.ShouldRunDemo = true;
            NewGameScreen.Show(false);
            InputManager.EnableMap("Walk", true, false);
            Singleton<CursorManager>.Instance.SetCursorMenu(false);
            // The coroutine runs on the loading manager, so it is not tied to this menu object's
            // active state.
            Singleton<LevelLoadingManager>.Instance.StartCoroutine(Singleton<LevelLoadingManager>.Instance.LoadMission("Build_Stream_Main", 0.25f, DefaultScene));
        }

        public void BackToMainMenu()
        {
            // Unity's bool check skips the loading screen when it is unassigned or destroyed.
            if (NewGameScreen)
            {
                NewGameScreen.Show(false);
            }

            InputManager.EnableMap("UI", true, false);
            SceneManager.LoadSceneAsync(0);
        }

        public void Continue()
        {
            // Continue has an effect only inside the in-game menu.
            if (Singleton<MenuManager>.Instance.InGameMenu)
            {
                Singleton<MenuManager>.Instance.Close();
            }
        }

        public void NewFreeMode()
        {
            MissionDemo.ShouldRunDemo = false;
            NewGameScreen.Show(false);
            InputManager.EnableMap("Walk", true, false);
            Singleton<CursorManager>.Instance.SetCursorMenu(false);
            Singleton<LevelLoadingManager>.Instance.StartCoroutine(Singleton<LevelLoadingManager>.Instance.LoadMission("Build_Stream_Main", 0.25f, DefaultScene));
        }
    }
}
