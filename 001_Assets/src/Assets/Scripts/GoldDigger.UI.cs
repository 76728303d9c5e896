// Named by a `using` in InputManager; no type of it survives in the project.
namespace GoldDigger.UI
{
}
