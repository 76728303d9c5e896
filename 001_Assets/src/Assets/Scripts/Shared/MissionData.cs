/*
 * A static table mapping mission numbers to the map location each mission uses.
 */
using System.Collections.Generic;

public class MissionData
{
	public static readonly Dictionary< MissionNumber, MapLocation > Missions = new Dictionary< MissionNumber, MapLocation >()
	{
		{ MissionNumber.M01_Gold_Fever_Tutorial, MapLocation.TerrainTest },
		{ MissionNumber.M_Demo,		  MapLocation.TerrainTest }
	};
};
