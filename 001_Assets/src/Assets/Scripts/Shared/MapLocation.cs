// Where a mission is played; the name is the scene that GameStateManager loads.
public enum MapLocation
{
    TerrainTest
}
