/*
 * Specialises the shared sideways-scrolling spawner for platforms. Each spawn uses the platform
 * prefab, with screen padding of the player's height plus 0.2 units. At start-up it adopts every
 * platform already tagged in the scene. Each lane its vertical extent overlaps is marked as
 * occupied by that platform's instance ID.
 */
using RocketMan.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class PlatformManager : SidewaysScrollingObjectManager
    {
        public GameObject platformPrefab;

        public PlatformManager() : 
            base(SpawnerIds.PLATFORM_SPAWNER)
        { }

        protected override GameObject GetSpawnableObject()
        {
            return platformPrefab;
        }

        protected override float GetScreenPadding()
        {
            // Pads by the player's sprite height plus 0.2; for example, a player 1.0 tall gives
            // 1.2.
            var playerHeight = GameObject.FindGameObjectWithTag(Tags.PLAYER).GetComponent<SpriteRenderer>().bounds.size.y;

            return playerHeight + 0.2f;
        }

        protected override List<GameObject> InitialiseSpawnedObjects()
        {
            // Platforms placed in the scene beforehand become the starting list of spawned
            // objects.
            var preExisting = GameObject.FindGameObjectsWithTag(Tags.PLATFORM).ToList();

            foreach (var platform in preExisting)
            {
                var platformCentre = platform.GetComponent<Rigidbody2D>().position.y;
                var platformHeight = platform.GetComponent<SpriteRenderer>().bounds.size.y;
                // The platform's top and bottom come from its rigidbody centre and rendered
                // height; for example, centre 2 and height 1 give a span from 1.5 to 2.5.
                var platformTop = platformCentre + (platformHeight / 2);
                var platformBottom = platformCentre - (platformHeight / 2);

                // Every lane the platform overlaps is marked with its instance ID, so one platform
                // can occupy several lanes.
                foreach (var lane in _spawnLaneDictionary[_id])
                {
                    if (lane.Intersects(platformBottom, platformTop))
                    {
                        lane.OccupiedByInstance = platform.GetInstanceID();
                    }
                }
            }

            return preExisting;
        }
    }
}
