namespace GoldDigger
{
    // Marks a menu screen (MenuObject).
    public interface IMenu
    {
    }
}
