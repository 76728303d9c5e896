/*
 * Chooses where to put the player back in the world. AreaStreamers, MySpawningPoints and Terrains
 * are parallel arrays sharing one index. GetClosestPoint first matches the player's saved scene
 * name to an area, then falls back to the nearest spawn point whose terrain is owned.
 * TeleportPlayer pauses with that area's scene when it is not loaded, then moves the player there.
 */
using UnityEngine;

namespace GoldDigger
{
    public class PlayerTeleportPoints : Singleton<PlayerTeleportPoints>
    {
        public Transform[] MySpawningPoints;
        public AreaStreamer[] AreaStreamers;
        public GoldTerrainDigger[] Terrains;
        // Use this for initialization
        void Start()
        {
            // Terrains is sized from AreaStreamers, and a slot stays null when the area has no
            // gameplay objects. The later loop over MySpawningPoints indexes Terrains by the same
            // i, so the arrays must have matching lengths.
            Terrains = new GoldTerrainDigger[AreaStreamers.Length];
            for (int i = 0; i < Terrains.Length; i++)
            {
                if(AreaStreamers[i].GameplayObjects)
                Terrains[i] = AreaStreamers[i].GameplayObjects.GetComponentInChildren<GoldTerrainDigger>();
            }
        }

        public Transform GetClosestPoint(Transform player, out int id)
        {
            id = -1;
            SaveSystem.SaveMe save = player.GetComponent<SaveSystem.SaveMe>();
            if (save)
            {
                for (int i = 0; i < AreaStreamers.Length; i++)
                {
                    // A save component whose scene matches an area wins outright, before any
                    // distance test.
                    if (save.MySceneName == AreaStreamers[i].sceneName)
                    {
                        id = i;
                        return MySpawningPoints[i];
                    }
                }
            }

            // A NaN or infinite height means the position is unusable, so the first spawn point is
            // returned with id 0.
            if (float.IsNaN(player.position.y) || float.IsInfinity(player.position.y))
            {
                id = 0;
                return MySpawningPoints[0];
            }

            float minDist = float.MaxValue;
            for (int i = 0; i < MySpawningPoints.Length; i++)
            {
                // A null terrain slot never skips a point. Only a present terrain that is not
                // owned excludes its spawn point.
                if (Terrains[i] && !Terrains[i].IsOwner)
                {
                    continue;
                }
                float dist = Vector3.SqrMagnitude(player.position - MySpawningPoints[i].position);
                if (float.IsNaN(dist) || float.IsInfinity(dist))
                {
                    id = 0;
                    return MySpawningPoints[0];
                }
                if (dist < minDist)
                {
                    minDist = dist;
                    id = i;
                }
            }

            if (id > -1)
            {
                return MySpawningPoints[id];
            }

            // Reached only when every point was excluded. In that case id stays -1, which
            // TeleportPlayer treats as nothing to do.
            return null;
        }

        public void TeleportPlayer()
        {
            int id;
            Transform t = GetClosestPoint(Singleton<Player>.Instance.transform, out id);
            if (id < 0)
            {
                return;
            }

            if (!AreaStreamers[id].loaded)
            {
                // The pause call receives the target area's scene name, and it happens before the
                // teleport when that area is not yet loaded.
                Singleton<PauseManager>.Instance.SetGamePaused(true, AreaStreamers[id].sceneName, -1);
            }

            Player.instance.Teleport(MySpawningPoints[id]);
        }
    }
}
