/*
 * Creates a bullet for each weapon-fired event at the given spawn point, makes it a child of this
 * object and tracks it in a list. If a WeaponUpgrade power-up is held, the bullet is enlarged by
 * its modifier. A bullet is destroyed and removed from the list when an enemy reports hitting it.
 * While the game is in progress it is also removed once it has fully passed the camera edge it is
 * heading toward.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RocketMan.GameScene.GamePlay
{
    public class BulletManager : MonoBehaviour
    {
        /// <summary>
        /// Holds the live bullets; every destroy path also removes the entry, so the list holds no
        /// destroyed objects.
        /// </summary>
        private List<GameObject> _bullets;

        public GameObject bulletPrefab;

        void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.WeaponFired, OnWeaponFired);
            EventManager.RegisterListener(RocketManEventType.EnemyHitByBullet, OnEnemyHitByBullet);

            _bullets = new List<GameObject>();
        }

        void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.WeaponFired, OnWeaponFired);
            EventManager.UnregisterListener(RocketManEventType.EnemyHitByBullet, OnEnemyHitByBullet);
        }

        void Update()
        {
            if (GameManager.State == GameState.InProgress)
            {
                RemoveOldBullets();
            }
        }

        private void OnWeaponFired(RocketManEvent e)
        {
            var weaponFiredData = e.GetData<WeaponFiredEventData>();

            // Bullets use this manager's rotation and are parented to it, which keeps the scene
            // hierarchy grouped.
            var bullet = Instantiate(bulletPrefab, weaponFiredData.SpawnPoint, transform.rotation);
            bullet.transform.parent = gameObject.transform;

            // Direction is set before scaling, so a leftward flip and the upgrade multiplier
            // combine, for example x = -1 × 1.5.
            bullet.GetComponent<BulletController>().SetDirection(weaponFiredData.Direction);

            if (PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.WeaponUpgrade))
            {
                bullet.GetComponent<BulletController>().MultiplyScale(PowerUpInventoryManager.Inventory[PowerUpType.WeaponUpgrade].Modifier);
            }

            _bullets.Add(bullet);
        }

        private void OnEnemyHitByBullet(RocketManEvent e)
        {
            var enemyHitData = e.GetData<EnemyHitEventData>();

            // Unlisting happens before Destroy, so RemoveOldBullets never reads a destroyed
            // bullet.
            _bullets.Remove(enemyHitData.Bullet);
            
            Destroy(enemyHitData.Bullet);
        }

        private void RemoveOldBullets()
        {
            var cameraBounds = Camera.main.GetOrthographicBounds();

            // The loop iterates a copy because bullets are removed from the list inside it.
            foreach (var bullet in _bullets.ToList())
            {
                var bulletPosition = bullet.GetComponent<Rigidbody2D>().position;
                var bulletController = bullet.GetComponent<BulletController>();
                // Each bullet's own width, so upgraded bullets are judged by their scaled width.
                var bulletWidth = bullet.GetComponent<SpriteRenderer>().bounds.size.x;
                
                // Half the width is added so the bullet counts as off screen only once its far
                // edge passes the camera bound.
                var offScreenLeft = bulletPosition.x + (bulletWidth / 2) < cameraBounds.min.x;
                var offScreenRight = bulletPosition.x - (bulletWidth / 2) > cameraBounds.max.x;

                // Only the edge in the direction of travel counts, so a right-moving bullet
                // spawned left of the view isn't removed.
                if((bulletController.Direction == Direction.Left && offScreenLeft) ||
                    (bulletController.Direction == Direction.Right && offScreenRight))
                {
                    Destroy(bullet);
                    _bullets.Remove(bullet);
                }
            }                
        }
    }
}
