// Named by a `using` in Doozer_D6H_Drill and DumpTruck; no type of it survives in the project.
namespace Settings
{
}
