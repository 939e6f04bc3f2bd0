/// <summary>
/// This screen component displays icons that represent the power ups that the user has collected during a game session. The icon is displayed for the duration of each power up.
/// </summary>

using System.Collections.Generic;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.GameScene.UI
{
    public class PowerUpIconsController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Horizontal gap between icons, in the same units as the RectTransform width.
        /// </summary>
        private const float ICON_MARGIN = 2;

        // List of prefab power up icon images assigned in inspector.
        public List<Image> powerUpIconPrefabs;

        // List of currently displayed icons that represent power ups.
        private List<Image> _displayedIcons = new List<Image>();

        // List of the types of the power ups that are currently displayed.
        private List<PowerUpType> _displayedIconTypes = new List<PowerUpType>();

        private void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, this.OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.PowerUpExpired, this.OnPowerUpExpired);
        }

        // Unregister event handlers.
        private void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, this.OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.PowerUpExpired, this.OnPowerUpExpired);
        }

        // Handler for the power up collected event.
        private void OnPowerUpCollected(RocketManEvent e)
        {
            var data = e.GetData<PowerUpCollectedEventData>();
            var powerUpConfiguration = Configuration.POWER_UP_CONFIGURATIONS.Single(config => config.Type == data.Type);

            // If the power up does not have a duration defined, no icon is displayed.
            if(powerUpConfiguration.Duration <= 0)
            {
                return;
            }

            // If the power up is already displayed, don't display it again.
            if(this._displayedIconTypes.Any(powerUp => powerUp == powerUpConfiguration.Type))
            {
                return;
            }

            // Display icon for power up.
            this.ShowIcon(powerUpConfiguration.Type);
        }

        // Handler for the power up expired event.
        private void OnPowerUpExpired(RocketManEvent e)
        {
            var data = e.GetData<PowerUpExpiredEventData>();
            var powerUpConfiguration = Configuration.POWER_UP_CONFIGURATIONS.Single(config => config.Type == data.Type);

            // If power ups are not currently displayed, don't remove them.
            if(!this._displayedIconTypes.Any(powerUp => powerUp == powerUpConfiguration.Type))
            {
                return;
            }

            // Remove icon for power up.
            this.HideIcon(powerUpConfiguration.Type);
        }

        // Instantiates and displays an icon with the correct offset from the others already displayed.
        private void ShowIcon(PowerUpType type)
        {
            // Single throws unless exactly one prefab carries this type.
            var iconPrefab = this.powerUpIconPrefabs.Single(icon => icon.GetComponent<PowerUpIconImageController>().type == type);
            var newIcon = Instantiate(iconPrefab, this.gameObject.transform);
            // Places the icon after those already shown. For example, with 20-wide icons and two
            // already shown: (20 + 2) * 2 = 44.
            newIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2((newIcon.GetComponent<RectTransform>().rect.size.x + ICON_MARGIN) * this._displayedIcons.Count, 0);
            // The scale is reset to 1 so the parent's scale does not distort the icon.
            newIcon.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

            this._displayedIconTypes.Add(type);
            this._displayedIcons.Add(newIcon);
        }

        // Removes an icon and ensures that the other icons are shifted to the left to prevent any gaps.
        private void HideIcon(PowerUpType type)
        {
            this._displayedIconTypes.Remove(type);
            // The removed icon's width is read again after its Destroy call below; Destroy takes
            // effect at the end of the frame, so the read still works.
            var removedIcon = this._displayedIcons.Single(icon => icon.GetComponent<PowerUpIconImageController>().type == type);
            this._displayedIcons.Remove(removedIcon);
            Destroy(removedIcon.gameObject);

            // Update the position of displayed icons.
            for(var i = 0; i < this._displayedIcons.Count; i++)
            {
                // Repacks from position 0 with no gaps, assuming every icon shares the removed
                // icon's width.
                this._displayedIcons[i].GetComponent<RectTransform>().anchoredPosition = new Vector2((removedIcon.GetComponent<RectTransform>().rect.size.x + ICON_MARGIN) * i, 0);
            }
        }
    }
}
