// The scene builders: each creates the objects and references that a scene's scripts need (no game logic).
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] Order = { "Main_Menu_Scene" };

        public static void Register()
        {
            Engine.RegisterScene("Main_Menu_Scene", s => MainMenu());
        }

        static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }
    }
}
