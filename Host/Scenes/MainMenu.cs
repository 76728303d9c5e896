// Builder of Main_Menu_Scene (build index 0).
using GoldDigger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void MainMenu()
        {
            var camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Obj("EventSystem").AddComponent<EventSystem>();
            Obj("LocaleManager").AddComponent<LocaleManager>();
            Obj("SaveManager").AddComponent<SaveSystem.SaveManager>();

            var canvas = Obj("Canvas");
            canvas.AddComponent<Canvas>();
            var intro = Obj("IntroScreen", canvas.transform);
            intro.AddComponent<IntroScreen>().PressKey = Obj("PressKey", intro.transform).AddComponent<Text>();
        }
    }
}
