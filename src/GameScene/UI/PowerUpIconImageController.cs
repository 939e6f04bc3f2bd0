/// <summary>
/// Each icon(which is an Image component) in this game has this controller attached. It stores the power up type for the icon.
/// </summary>

using RocketMan.Common;

namespace RocketMan.GameScene.UI
{
    public class PowerUpIconImageController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Matched against power-up types to pick the prefab for each icon, so each type should be
        /// set on exactly one prefab.
        /// </summary>
        public PowerUpType type;
    }
}
