/*
 * Spawns power-ups through the SidewaysScrollingObjectManager base, using 5 and 12 seconds as the
 * interval bounds, and destroys a power-up when PowerUpCollected reports it. Each spawn picks a
 * configuration by weight, skipping types blocked by power-ups currently held, and returns the
 * prefab whose PowerUpController has that type.
 */
using System.Collections.Generic;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class PowerUpManager : SidewaysScrollingObjectManager
    {

        public GameObject[] powerUpPrefabs;

        protected override float MinimumSpawnInterval { get { return 5f; } }
        protected override float MaximumSpawnInterval { get { return 12f; } }

        /// <summary>
        /// The second base argument is a random value between 2 and 5, drawn from _random.
        /// </summary>
        public PowerUpManager() : base(SpawnerIds.POWER_UP_SPAWNER, _random.NextFloat(2f, 5f))
        {
        }

        protected override GameObject GetSpawnableObject()
        {
            // Example: if a held item's Blocks list includes UnlimitedFuel, no UnlimitedFuel
            // configuration can be picked while that item is held. First throws if no prefab has
            // the chosen type, so every configured type needs a matching prefab.
            IEnumerable<PowerUpType> blockedTypes = PowerUpInventoryManager.Inventory.SelectMany(item => item.Value.Blocks);
            PowerUpConfiguration configurationToSpawn = Configuration.POWER_UP_CONFIGURATIONS.Where(config => !blockedTypes.Contains(config.Type)).GetRandomElementByWeight(config => config.SpawnWeight);
            GameObject objectToSpawn = powerUpPrefabs.First(pf => pf.GetComponent<PowerUpController>().type == configurationToSpawn.Type);
            return objectToSpawn;
        }
        protected override List<GameObject> InitialiseSpawnedObjects()
        {
            return new List<GameObject>();
        }

        protected override float GetScreenPadding()
        {
            // Don't want them to disappear when offscreen with the silly slow-motion show off anim
            return 0;
        }

        protected override void Awake()
        {
            base.Awake();
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
        }

        private void OnPowerUpCollected(RocketManEvent e)
        {
            PowerUpCollectedEventData data = e.GetData<PowerUpCollectedEventData>();
            // The collected object is removed through the base's DestroySpawnedObject rather than
            // destroyed here directly.
            DestroySpawnedObject(data.PowerUp);
        }

    }

}
