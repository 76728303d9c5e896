// Named by a `using` in CheckScene; no type of it survives in the project.
namespace GoldDigger.Transport
{
}
