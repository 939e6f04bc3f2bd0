/*
 * Describes a horizontal band with centre Y, a given Height and a spawn X, optionally marked with
 * the instance id of the object that occupies it, and tests whether two bands overlap.
 */
namespace RocketMan.GameScene
{
    public class SpawnLane
    {
        public SpawnLane(float x, float y, float height)
        {
            X = x;
            Y = y;
            Height = height;
        }

        public float X { get; private set; }

        public float Y { get; private set; }

        public float Height { get; private set; }

        public int? OccupiedByInstance { get; set; }

        public bool IsOccupied => OccupiedByInstance != null;

        public float MaxY => Y + Height / 2;

        public float MinY => Y - Height / 2;

        public bool Intersects(SpawnLane candidate)
        {
            var minY = candidate.Y - candidate.Height / 2;
            var maxY = candidate.Y + candidate.Height / 2;

            return Intersects(minY, maxY);
        }

        /// <summary>
        /// Touching edges count as overlap, and the last clause catches a range that encloses this
        /// lane.
        /// </summary>
        public bool Intersects(float minY, float maxY) => maxY <= MaxY && maxY >= MinY || minY >= MinY && minY <= MaxY || maxY >= MaxY && minY <= MinY;
    }
}
