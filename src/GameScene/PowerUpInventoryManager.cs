/*
 * Keeps the set of power-ups the player currently holds in static dictionaries, so other code can
 * query or use them without a reference. A PowerUpCollected event adds the configuration once and,
 * when its duration is positive, sets or refreshes an absolute expiry time. Update removes entries
 * whose time has passed. RemoveItem raises PowerUpExpired only for entries that had a timer, so
 * untimed items are removed quietly.
 */
using System;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace RocketMan.GameScene
{
    public class PowerUpInventoryManager : MonoBehaviour
    {
        private static Dictionary<PowerUpType, PowerUpConfiguration> _inventory = new Dictionary<PowerUpType, PowerUpConfiguration>();
        /// <summary>
        /// Absolute Time.time at which each timed power-up expires.
        /// </summary>
        private static Dictionary<PowerUpType, float> _expirationTimers = new Dictionary<PowerUpType, float>();

        public static Dictionary<PowerUpType, PowerUpConfiguration> Inventory => _inventory;

        void Awake()
        {
            // Static state outlives the scene, so Awake starts each scene with empty dictionaries.
            _expirationTimers = new Dictionary<PowerUpType, float>();
            _inventory = new Dictionary<PowerUpType, PowerUpConfiguration>();
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
        }

        void Update()
        {
            if (GameManager.State == GameState.InProgress)
            {
                RemoveExpiredItems();
            }
        }

        void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
        }

        public static void RemoveItem(PowerUpType type)
        {
            Inventory.Remove(type);

            if (_expirationTimers.ContainsKey(type))
            {
                _expirationTimers.Remove(type);
                
                var eventData = new PowerUpExpiredEventData 
                { 
                    Type = type 
                };
                
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.PowerUpExpired, eventData));
            }
        }

        public static void UseItem(PowerUpType type, Action<PowerUpConfiguration> handler)
        {
            // The dictionary indexer throws KeyNotFoundException when the type is not held. The
            // handler runs before removal, so it still receives the configuration.
            handler(_inventory[type]);
            RemoveItem(type);
        }

        public static PowerUpConfiguration GetConfiguration(PowerUpType type)
        {
            // Single throws unless exactly one configuration has this type.
            return Configuration.POWER_UP_CONFIGURATIONS.Single(config => config.Type == type);
        }

        private void OnPowerUpCollected(RocketManEvent e)
        {
            var data = e.GetData<PowerUpCollectedEventData>();
            var powerUpConfiguration = GetConfiguration(data.Type);

            // A repeat collection keeps the first configuration object; only the timer is
            // refreshed.
            if (!_inventory.ContainsKey(powerUpConfiguration.Type))
            {
                _inventory.Add(data.Type, powerUpConfiguration);
            }

            if (powerUpConfiguration.Duration > 0)
            {
                CreateUpdateExpirationTimer(powerUpConfiguration);
            }
        }

        private void RemoveExpiredItems()
        {
            // Iterates a copy because RemoveItem deletes from the dictionary being scanned.
            foreach (var keyValuePair in _expirationTimers.ToList())
            {
                if (Time.time >= keyValuePair.Value)
                {
                    RemoveItem(keyValuePair.Key);
                }
            }
        }

        /// <summary>
        /// Collecting again resets the timer rather than adding to it: a 5 s power-up taken at t=10
        /// and again at t=12 expires at 17, not 20.
        /// </summary>
        private void CreateUpdateExpirationTimer(PowerUpConfiguration powerUpConfiguration)
        {
            if (_expirationTimers.ContainsKey(powerUpConfiguration.Type))
            {
                _expirationTimers[powerUpConfiguration.Type] = Time.time + powerUpConfiguration.Duration;
            }
            else
            {
                _expirationTimers.Add(powerUpConfiguration.Type, Time.time + powerUpConfiguration.Duration);
            }
        }
    }
}
