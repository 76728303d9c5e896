// The game options: only the unit setting (SETTINGS_UNITS) is read by code.
public static class GameOptionsGUI
{
    public enum UnitSetting
    {
        Liters,
        Gallons
    }
}
