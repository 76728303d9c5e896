// Named by a `using` in ShovelRopeHolder; no type of it survives in the project.
namespace GoldDigger.Eventing
{
}
