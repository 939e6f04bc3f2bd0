using System.Linq;
using UnityEngine;

namespace RocketMan.Common
{
    /// <summary>
    /// Scrolls every background tile left and moves a tile that has left the screen behind the
    /// others, so the tiles loop. Subclasses decide the speed and when to scroll.
    /// </summary>
    public abstract class BackgroundManager : MonoBehaviour
    {
        protected abstract float GetScrollSpeed();
        protected abstract bool ShouldUpdate();

        private void Update()
        {
            if (!ShouldUpdate())
            {
                return;
            }

            var tiles = GameObject.FindGameObjectsWithTag(Tags.BACKGROUND_TILE);
            var totalWidth = tiles.Sum(tile => tile.GetComponent<SpriteRenderer>().bounds.size.x);
            var cameraLeft = Camera.main.GetOrthographicBounds().min.x;
            var distance = GetScrollSpeed() * Time.deltaTime;

            foreach (var tile in tiles)
            {
                var position = tile.transform.position;
                position.x -= distance;
                tile.transform.position = position;

                // Once its right edge is past the camera's left edge, the tile goes to the back.
                if (tile.GetComponent<SpriteRenderer>().bounds.max.x < cameraLeft)
                {
                    position.x += totalWidth;
                    tile.transform.position = position;
                }
            }
        }
    }
}
