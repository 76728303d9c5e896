// Named by a `using` in GoldTerrainDigger; no type of it survives in the project.
namespace Assets.Scripts.Utils
{
}
