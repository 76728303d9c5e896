/*
 * Declares a LaptopWindow subclass whose only added member is an empty constructor.
 */
namespace GoldDigger
{
    public class LaptopBuisness : LaptopWindow
    {
        public LaptopBuisness()
        {
        }
    }
}
