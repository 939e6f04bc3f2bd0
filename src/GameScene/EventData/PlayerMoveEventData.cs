/*
 * Player-move event payload; Direction follows the sign of Amount.
 */
using RocketMan.Common;

namespace RocketMan.GameScene.EventData
{
    public class PlayerMoveEventData
    {
        public float Amount { get; set; }

        public Direction Direction
        {
            get
            {
                // A zero Amount counts as Right.
                return Amount < 0 ? Direction.Left : Direction.Right;
            }
        }
    }
}
