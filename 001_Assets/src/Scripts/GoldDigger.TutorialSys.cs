// Named by a `using` in MobileWashplant and MoneyEventGUI; no type of it survives in the project.
namespace GoldDigger.TutorialSys
{
}
