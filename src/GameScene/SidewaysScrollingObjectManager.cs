/*
 * Base for managers that spawn objects at the right edge of the screen and destroy them once they
 * pass the left edge. Each subclass supplies the prefab, the starting list and a top padding.
 * Awake divides the camera height into lanes stored under the manager's id, in a dictionary shared
 * by all managers. Each spawn picks a random lane of this manager that overlaps no occupied lane
 * of any manager and marks it with the new object's instance id; the lane stays blocked until that
 * object is destroyed. Spawn times are randomised between interval bounds derived from the last
 * sprite and divided by the game's speed scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RocketMan.Common;
using UnityEngine;

namespace RocketMan.GameScene
{
    public abstract class SidewaysScrollingObjectManager : MonoBehaviour
    {
        protected string _id;
        
        private List<GameObject> _spawnedObjects;

        /// <summary>
        /// Shared by all managers, so lanes of different spawners block each other. Ids must be
        /// unique among live managers, because Add throws on a duplicate key.
        /// </summary>
        protected static Dictionary<string, SpawnLane[]> _spawnLaneDictionary = new Dictionary<string, SpawnLane[]>();
        protected static System.Random _random = new System.Random();
        private float _lastSpawnTime;
        private float _nextSpawnDelta;
        private float _startDelay;

        public SidewaysScrollingObjectManager(string id) : this(id, 0) { }

        public SidewaysScrollingObjectManager(string id, float startDelay)
        {
            _id = id;
            _startDelay = startDelay;
        }
        
        /// <summary>
        /// The last spawned object's sprite, or the spawnable object's while none is left.
        /// </summary>
        private SpriteRenderer LastSprite => (_spawnedObjects.LastOrDefault() ?? GetSpawnableObject()).GetComponent<SpriteRenderer>();

        protected virtual float MinimumSpawnInterval =>
            Time.fixedDeltaTime * LastSprite.CrossoverTime(GameManager.UnscaledSpeed);

        /// <summary>
        /// The upper bound scales the minimum by how many sprite widths fit across the camera: a
        /// 20-unit view and a 2-unit sprite give ten times the minimum.
        /// </summary>
        protected virtual float MaximumSpawnInterval =>
            MinimumSpawnInterval * (Camera.main.GetOrthographicBounds().size.x / LastSprite.bounds.size.x);

        /// <summary>
        /// The delta is divided by SpeedScale, so a 2 s delta at scale 2 is due 1 s after the last
        /// spawn. With _lastSpawnTime at 0 and the start delay as the first delta, the first spawn
        /// comes startDelay / SpeedScale seconds after level load.
        /// </summary>
        protected float NextSpawnTime => _lastSpawnTime + _nextSpawnDelta / GameManager.SpeedScale;

        protected abstract GameObject GetSpawnableObject();
        protected abstract List<GameObject> InitialiseSpawnedObjects();
        protected abstract float GetScreenPadding();

        protected virtual void Awake()
        {
            _nextSpawnDelta = _startDelay;
            _lastSpawnTime = 0;
            // Lanes are sized from the prefab's sprite height before InitialiseSpawnedObjects
            // runs.
            GenerateSpawnLanes(_id, GetSpawnableObject().GetComponent<SpriteRenderer>().bounds.size.y, GetScreenPadding());
            _spawnedObjects = InitialiseSpawnedObjects();
        }

        protected virtual void OnDestroy()
        {
            // Removing the lanes stops other managers from counting this manager's occupied lanes.
            _spawnLaneDictionary.Remove(_id);
        }

        protected virtual void Update()
        {
            if (GameManager.State == GameState.InProgress)
            {
                SpawnObjectIfRequired();
                RemoveOldObjects();
            }
        }

        protected void DestroySpawnedObject(GameObject spawnedObject)
        {
            UnoccupySpawnLane(spawnedObject);
            _spawnedObjects.Remove(spawnedObject);
            UnityEngine.Object.Destroy(spawnedObject);
        }
        
        protected void UnoccupySpawnLane(GameObject spawnedObject)
        {
            foreach (var spawnLane in _spawnLaneDictionary[_id])
            {
                if (spawnLane.IsOccupied)
                {
                    if (spawnLane.OccupiedByInstance.Value == spawnedObject.GetInstanceID())
                    {
                        spawnLane.OccupiedByInstance = null;
                    }
                }
            }
        }

        private void SpawnObjectIfRequired()
        {
            if (Time.timeSinceLevelLoad > NextSpawnTime)
            {
                // When no lane is free, nothing spawns and _lastSpawnTime stays put. A new delta
                // is then drawn and measured from the earlier spawn, so the attempt may repeat on
                // following frames.
                var targetSpawnLane = GetRandomSpawnLane(_id);

                if (targetSpawnLane != null)
                {
                    SpawnObject(targetSpawnLane);
                }

                _nextSpawnDelta = _random.NextFloat(MinimumSpawnInterval, MaximumSpawnInterval);
            }
        }

        private void SpawnObject(SpawnLane spawnLane)
        {
            var prefab = GetSpawnableObject();
            // Lane X is the camera's right edge; adding half the sprite width places the object
            // just fully off screen.
            var spawnPosition = new Vector2(spawnLane.X + prefab.GetComponent<SpriteRenderer>().bounds.size.x / 2, spawnLane.Y);
            var spawnedObject = UnityEngine.Object.Instantiate(prefab, spawnPosition, transform.rotation, gameObject.transform);
            spawnLane.OccupiedByInstance = spawnedObject.GetInstanceID();
            _spawnedObjects.Add(spawnedObject);
            _lastSpawnTime = Time.timeSinceLevelLoad;
        }

        private void RemoveOldObjects()
        {
            var cameraBounds = Camera.main.GetOrthographicBounds();
            var screenLeft = cameraBounds.min.x;

            // Iterates a copy because DestroySpawnedObject removes from the list.
            foreach (var spawnedObject in _spawnedObjects.ToList())
            {
                // Every spawned object needs a Rigidbody2D and a SpriteRenderer. Its right edge is
                // the body's x plus half the sprite width.
                var spawnedObjectRightBound = spawnedObject.GetComponent<Rigidbody2D>().position.x + spawnedObject.GetComponent<SpriteRenderer>().bounds.size.x / 2;

                if (spawnedObjectRightBound < screenLeft)
                {
                    DestroySpawnedObject(spawnedObject);
                }
            }
        }

        private static SpawnLane GetRandomSpawnLane(string spawnerId)
        {
            var occupiedLanes = _spawnLaneDictionary.Select(d => d.Value).SelectMany(lanes => lanes).Where(lane => lane.IsOccupied).ToList();
            // Only this spawner's lanes are candidates, but occupied lanes of any spawner can rule
            // them out.
            var availableSpawnLanes = _spawnLaneDictionary[spawnerId].Where(lane => occupiedLanes.All(occupiedLane => !occupiedLane.Intersects(lane))).ToArray();

            return availableSpawnLanes.Length > 0 ? availableSpawnLanes[_random.Next(0, availableSpawnLanes.Length)] : null;
        }

        private static void GenerateSpawnLanes(string spawnerId, float spawnObjectHeight, float padding = 0)
        {
            var cameraBounds = Camera.main.GetOrthographicBounds();
            var cameraHeight = cameraBounds.size.y;
            var cameraTopBounds = cameraBounds.max.y;
            // Padding is measured to the lane centre, so half the object height is subtracted, and
            // a negative result becomes zero.
            var clampedPadding = Mathf.Clamp(padding - spawnObjectHeight / 2, 0, float.MaxValue);
            var heightAdjustedForPadding = cameraHeight - clampedPadding;
            // Example: a camera height of 10 with its top at 5, an object height of 1 and a
            // padding of 1.5 give a clamped padding of 1, a usable height of 9, nine lanes and no
            // remainder. Lane 0 sits at y 3.5 and lane 8 at y -4.5. Any leftover height is split
            // evenly above and below the block of lanes.
            var totalNumberOfSpawnLanes = (int)(heightAdjustedForPadding / spawnObjectHeight);
            var heightRemainder = ((heightAdjustedForPadding % spawnObjectHeight) / 2);

            var spawnLanes = new SpawnLane[totalNumberOfSpawnLanes];

            for (var i = 0; i < totalNumberOfSpawnLanes; i++)
            {
                var yPosition = cameraTopBounds - heightRemainder - clampedPadding - spawnObjectHeight * i - spawnObjectHeight / 2;
                spawnLanes[i] = new SpawnLane(cameraBounds.max.x, yPosition, spawnObjectHeight);
            }

            _spawnLaneDictionary.Add(spawnerId, spawnLanes);
        }
    }
}
