// Builder part of Build_Stream_Main: save manager (kept from the menu when it came along), checkpoint manager, and the
// in-game menu's save and load slot lists with the delete popup (MainMenuSave, MenuPopUpDelete).
using GoldDigger;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void WorldSave()
        {
            if (Object.FindObjectOfType<SaveSystem.SaveManager>() == null)
            {
                var settings = ScriptableObject.CreateInstance<SaveManagerSettings>();
                settings.EncryptFiles = settings.CompressFiles = true;
                settings.Password = "<password>";
                var saves = Obj("SaveManager");
                saves.SetActive(false);
                saves.AddComponent<GoldDiggerS.SaveManager>().Settings = settings;
                saves.SetActive(true);
            }
            Obj("CheckpointManager").AddComponent<CheckpointManager>();

            var mm = System.Array.Find(Object.FindObjectsOfType<MenuManager>(), m => m.InGameMenu);
            MenuObject game = null;
            if (mm != null) foreach (Transform c in mm.transform) if (game == null && c.name == "Game" && c.GetComponent<MenuGameplay>() == null) game = c.GetComponent<MenuObject>();
            if (game == null) return;
            var save = SaveList(mm.transform, "SaveMenu", false, game);
            var load = SaveList(mm.transform, "LoadMenu", true, game);
            save.LoadingScreen = load.LoadingScreen = mm.MyMenuLoading;
            mm.DeletePopUp = FePopUp<MenuPopUpDelete>(mm.transform, "DeletePopUp", "MENU_DELETE_QUESTION");
            mm.WrongDlcPopup = FePopUp<MenuPopUp>(mm.transform, "WrongDlcPopUp", "MENU_WRONG_DLC");
            mm.MenuObjects.AddRange(new MenuObject[] { save, load }); mm.PopUps.AddRange(new[] { mm.DeletePopUp, mm.WrongDlcPopup });
            FeButton(game, "SaveGame", "MENU_SAVE_GAME", () => save.Show(true));
            FeButton(game, "LoadGame", "MENU_LOAD_GAME", () => load.Show(true));
        }

        // ALLOTMENT I: each machine and processing object of the claim (a root object holding ISerializableComponents)
        // holds the SaveMe the scene gives it, its unique SaveID its name.
        static partial void ClaimSaves(UnityEngine.SceneManagement.Scene scene)
        {
            foreach (var go in scene.GetRootGameObjects())
                if (go.GetComponent<SaveSystem.SaveMe>() == null && go.GetComponentInChildren<SaveSystem.ISerializableComponent>() != null)
                    go.AddComponent<GoldDiggerS.SaveMe>().SaveID = go.name;
        }

        static MainMenuSave SaveList(Transform root, string name, bool isLoad, MenuObject prev)
        {
            var m = FeMenu<MainMenuSave>(root, name, prev);
            m.IsLoad = isLoad;
            var t = m.transform;
            m.gameObject.AddComponent<ScrollRect>();
            m.gameObject.AddComponent<MenuScrollAreaScrollManage>();
            m.Content = Obj("Content", t).AddComponent<RectTransform>();
            m.SaveEntryTemplate = SaveEntry(t, "SaveEntryTemplate");
            m.SaveEntryTemplatePair = SaveEntry(t, "SaveEntryTemplatePair");
            m.ScreenshotImage = Obj("Screenshot", t).AddComponent<Image>();
            m.DescriptionCanvas = Obj("Description", t).AddComponent<CanvasRenderer>();
            var d = m.DescriptionCanvas.transform;
            m.SaveName = FeLabel(d, "SaveName", ""); m.Time = FeLabel(d, "Time", ""); m.GameTime = FeLabel(d, "GameTime", "");
            m.Gold = FeLabel(d, "Gold", ""); m.Money = FeLabel(d, "Money", ""); m.Parcels = FeLabel(d, "Parcels", "");
            m.BackBtn = FeButton(m, "Back", "MENU_BUTTON_BACK", () => m.Back());
            if (isLoad) m.Save = FeButton(m, "Load", "MENU_LOAD", m.LoadFromSlot);
            else
            {
                m.Save = FeButton(m, "Save", "MENU_SAVE", m.SaveToNewSlot);
                m.NewSlot = FeButton(m, "NewSlot", "MENU_NEW_SLOT", () => m.Select(-1));
                m.NewSlot.gameObject.AddComponent<BoldTextButton>();
                m.NewSlotText = FeLabel(t, "NewSlotText", "NewSave");
                m.NewSlotText.gameObject.AddComponent<InputField>().textComponent = m.NewSlotText;
            }
            m.Delete = FeButton(m, "Delete", "MENU_DELETE", m.ShowDeletePopup);
            return m;
        }

        static Button SaveEntry(Transform parent, string name)
        {
            var go = Obj(name, parent);
            go.SetActive(false);
            var b = go.AddComponent<Button>();
            go.AddComponent<BoldTextButton>();
            var l = go.AddComponent<MyLabels>();
            l.Name = FeLabel(go.transform, "Name", ""); l.ID = FeLabel(go.transform, "ID", ""); l.Time = FeLabel(go.transform, "Time", "");
            return b;
        }
    }
}
