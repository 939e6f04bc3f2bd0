/*
 * Specialises the shared sideways-scrolling spawner for enemies. It supplies the enemy prefab,
 * starts with no pre-existing objects, uses no screen padding and sets the maximum spawn interval
 * to ten times the minimum. It also listens for EnemyDestroyed and passes the reported enemy to
 * the base class's DestroySpawnedObject.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using System.Collections.Generic;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class EnemyManager : SidewaysScrollingObjectManager
    {
        public GameObject enemyPrefab;

        /// <summary>
        /// The second base argument is a random value between 2 and 4, chosen once per manager
        /// instance.
        /// </summary>
        public EnemyManager() : base(
            SpawnerIds.ENEMY_SPAWNER, 
            _random.NextFloat(2f, 4f))
            { }

        /// <summary>
        /// For example, a minimum of 3 gives a maximum of 30.
        /// </summary>
        protected override float MaximumSpawnInterval => MinimumSpawnInterval * 10f;

        protected override GameObject GetSpawnableObject()
        {
            return enemyPrefab;
        }

        protected override List<GameObject> InitialiseSpawnedObjects()
        {
            return new List<GameObject>();
        }

        protected override float GetScreenPadding()
        {
            return 0f;
        }

        /// <summary>
        /// The base Awake runs first so its setup is in place before the extra listener is added.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            EventManager.RegisterListener(RocketManEventType.EnemyDestroyed, OnEnemyDestroyed);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventManager.UnregisterListener(RocketManEventType.EnemyDestroyed, OnEnemyDestroyed);
        }

        private void OnEnemyDestroyed(RocketManEvent e)
        {
            var eventData = e.GetData<EnemyDestroyedEventData>();

            DestroySpawnedObject(eventData.Enemy);
        }
    }
}
