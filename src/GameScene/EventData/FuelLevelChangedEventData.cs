/*
 * Event payload carrying the fuel level after a change.
 */
namespace RocketMan.GameScene.EventData
{
    public class FuelLevelChangedEventData
    {
        public float NewFuelLevel { get; set; }
    }
}
