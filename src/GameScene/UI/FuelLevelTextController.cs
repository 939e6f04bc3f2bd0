/*
 * Shows the fuel level as text, rewritten every frame from the last FuelLevelChanged value and the
 * shared power-up inventory. Holding UnlimitedFuel overrides the number; otherwise levels of 101
 * and above show as 100 plus a surplus. Collecting UnlimitedFuel or ExtraFuel, or UnlimitedFuel
 * expiring, starts the Flash coroutine on the same Text.
 */
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class FuelLevelTextController : MonoBehaviour
    {
        private float _fuelLevel;

        void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.FuelLevelChanged, OnFuelLevelChanged);
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.PowerUpExpired, OnPowerUpExpired);
            // The level stays at 100 until the first FuelLevelChanged event arrives.
            _fuelLevel = 100f;
            gameObject.GetComponent<Text>().text = $"Fuel: {100.ToString("000")}";
        }

        void Update()
        {
            UpdateUI();
        }

        void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.FuelLevelChanged, OnFuelLevelChanged);
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.PowerUpExpired, OnPowerUpExpired);
        }

        private void OnPowerUpCollected(RocketManEvent e)
        {
            var powerUpCollectedEventData = e.GetData<PowerUpCollectedEventData>();
            if (powerUpCollectedEventData.Type == PowerUpType.UnlimitedFuel || powerUpCollectedEventData.Type == PowerUpType.ExtraFuel)
            {
                StartCoroutine(GetComponent<Text>().Flash(2, 0.1f));
            }
        }

        private void OnPowerUpExpired(RocketManEvent e)
        {
            var powerUpExpiredEventData = e.GetData<PowerUpExpiredEventData>();
            if (powerUpExpiredEventData.Type == PowerUpType.UnlimitedFuel)
            {
                StartCoroutine(GetComponent<Text>().Flash(2, 0.1f));
            }
        }

        private void UpdateUI()
        {
            // Checked before the level, so the stored number is ignored while UnlimitedFuel is
            // held.
            if (PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.UnlimitedFuel))
            {
                GetComponent<Text>().text = "Fuel: Unlimited!";
            }
            else
            {
                // Surplus example: a level of 130 shows "Fuel: 100 [+030]". The "000" format
                // rounds and pads to three digits, so 42.6 shows as 043.
                if (_fuelLevel >= 101f)
                {
                    GetComponent<Text>().text = $"Fuel: 100 [+{(_fuelLevel - 100f).ToString("000")}]";
                }
                else
                {
                    GetComponent<Text>().text = $"Fuel: {_fuelLevel.ToString("000")}";
                }
            }
        }

        private void OnFuelLevelChanged(RocketManEvent e) => _fuelLevel = e.GetData<FuelLevelChangedEventData>().NewFuelLevel;
    }
}
