// The in-mission menus of InGameMenuManager.
public enum InGameMenuType
{
    Failed,
    Complete,
    Pause
}
