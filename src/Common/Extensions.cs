using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RocketMan.Common
{
    /// <summary>
    /// Helpers the game's scripts call as extension methods on engine and framework types.
    /// </summary>
    public static class Extensions
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>
        /// A float drawn uniformly between min and max.
        /// </summary>
        public static float NextFloat(this System.Random random, float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// The world box the orthographic camera sees, centred on the camera.
        /// </summary>
        public static Bounds GetOrthographicBounds(this Camera camera)
        {
            var height = 2f * camera.orthographicSize;
            return new Bounds(camera.transform.position, new Vector3(height * camera.aspect, height, 0));
        }

        /// <summary>
        /// The box the sprite's centre may move in and still be whole on screen.
        /// </summary>
        public static Bounds GetScreenLimitsForSprite(this Camera camera, SpriteRenderer spriteRenderer)
        {
            var cameraBounds = camera.GetOrthographicBounds();
            var spriteSize = spriteRenderer.bounds.size;
            return new Bounds(cameraBounds.center, new Vector3(cameraBounds.size.x - spriteSize.x, cameraBounds.size.y - spriteSize.y, 0));
        }

        /// <summary>
        /// Physics steps the sprite takes to move its own width at the given speed; multiply by
        /// Time.fixedDeltaTime for seconds.
        /// </summary>
        public static float CrossoverTime(this SpriteRenderer spriteRenderer, float speed)
        {
            return spriteRenderer.bounds.size.x / (speed * Time.fixedDeltaTime);
        }

        /// <summary>
        /// The collider's box in world space.
        /// </summary>
        public static Bounds GetWorldBounds(this BoxCollider2D collider)
        {
            return collider.bounds;
        }

        /// <summary>
        /// A random element, each chosen with a chance in proportion to its weight.
        /// </summary>
        public static T GetRandomElementByWeight<T>(this IEnumerable<T> sequence, Func<T, float> weightSelector)
        {
            var elements = sequence.ToList();
            var point = _random.NextDouble() * elements.Sum(weightSelector);

            foreach (var element in elements)
            {
                point -= weightSelector(element);
                if (point < 0)
                {
                    return element;
                }
            }

            return elements.LastOrDefault();
        }

        /// <summary>
        /// Coroutine that hides and shows the text the given number of times, each phase lasting
        /// interval seconds; the text ends shown.
        /// </summary>
        public static IEnumerator Flash(this Text text, int times, float interval)
        {
            for (var i = 0; i < times; i++)
            {
                text.enabled = false;
                yield return new WaitForSeconds(interval);
                text.enabled = true;
                yield return new WaitForSeconds(interval);
            }
        }

        /// <summary>
        /// Whether the screen point is inside the rect transform on screen.
        /// </summary>
        public static bool Contains(this RectTransform rectTransform, Vector2 screenPoint)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint);
        }

        /// <summary>
        /// The number with its English ordinal suffix: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st.
        /// </summary>
        public static string ToOrdinal(this int number)
        {
            var suffix =
                number % 100 >= 11 && number % 100 <= 13 ? "th" :
                number % 10 == 1 ? "st" :
                number % 10 == 2 ? "nd" :
                number % 10 == 3 ? "rd" :
                "th";

            return number + suffix;
        }
    }
}
