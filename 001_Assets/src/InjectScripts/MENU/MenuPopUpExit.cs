/*
 * Exit confirmation. On confirm from the in-game menu, it shows the loading screen, switches input
 * to UI and loads the main menu scene. On confirm from the main menu, it quits the application.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GoldDigger
{
    public class MenuPopUpExit : MenuPopUp
    {
        public MenuObject NewGameScreen;

        public override void HidePopUp(bool exit)
        {
            base.HidePopUp(exit);
            if (exit)
            {
                if (Singleton<MenuManager>.Instance.InGameMenu)
                {
                    NewGameScreen.Show(false);
                    InputManager.EnableMap("UI", true, false);
                    SceneManager.LoadSceneAsync("Main_Menu_Scene");
                }
                else
                {
                    // Application.Quit does nothing in the editor.
                    Application.Quit();
                }
            }
            // Whatever the answer, focus moves to MenuManager.UpMenuObject[3].
            Singleton<MenuManager>.Instance.UpMenuObject[3].GetComponent<Button>().Select();
            Singleton<MenuManager>.Instance.UpMenuObject[3].GetComponent<Button>().OnSelect(null);
        }
    }
}
