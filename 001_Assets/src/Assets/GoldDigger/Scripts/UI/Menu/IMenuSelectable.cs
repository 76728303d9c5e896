namespace GoldDigger
{
    // A menu control whose value the pad can change (MenuSlider, MenuNavigationBar).
    public interface IMenuSelectable
    {
        float GetValue();

        void SetValue(float value);
    }
}
