/*
 * Runs wind on a timer: a quiet spell of 15 to 30 seconds, then 8 seconds of blowing while a
 * coroutine keeps spawning gusts at the left. Each start and stop is announced through
 * WindStartedBlowing and WindStoppedBlowing events. Update checks the schedule against Time.time
 * and advances it only while the game is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RocketMan.Common;
using RocketMan.GameScene.EventData;
using UnityEngine;
using static RocketMan.Common.Extensions;

namespace RocketMan.GameScene.GamePlay
{

    public class WindManager : MonoBehaviour
    {
        readonly System.Random _random = new System.Random();
        
        /// <summary>
        /// Orthographic camera bounds, captured in Awake; gusts spawn at random heights inside
        /// them.
        /// </summary>
        private Bounds _bounds;
        private bool _isBlowing;
        private float _nextWindTime;
        private float _stopBlowingTime;
        private Coroutine _spawnWindGustsCoroutine;

        public GameObject windGustPrefab;

        void Awake()
        {
            _bounds = Camera.main.GetOrthographicBounds();
            // The first wind is due 15 to 30 seconds after this object wakes.
            _nextWindTime = Time.time + _random.NextFloat(15f, 30f);
            _spawnWindGustsCoroutine = null;
        }

        // Update is called once per frame
        void Update()
        {
            if (GameManager.State == GameState.InProgress)
            {
                if (!_isBlowing && Time.time >= _nextWindTime)
                {
                    StartBlowing();
                }
                if (_isBlowing && Time.time >= _stopBlowingTime)
                {
                    StopBlowing();
                }
            }
            // On game over, the spawning coroutine is stopped while _isBlowing stays set.
            if(_isBlowing && GameManager.State == GameState.GameOver)
            {
                StopCoroutine(_spawnWindGustsCoroutine);
            }
        }

        private void StopBlowing()
        {
            StopCoroutine(_spawnWindGustsCoroutine);
            // The next quiet spell is measured from the moment blowing stops.
            _nextWindTime = Time.time + _random.NextFloat(15f, 30f);
            _isBlowing = false;
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.WindStoppedBlowing));
        }

        private void StartBlowing()
        {
            _stopBlowingTime = Time.time + 8;
            _spawnWindGustsCoroutine = StartCoroutine(SpawnWindGusts());
            _isBlowing = true;
            EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.WindStartedBlowing));
        }

        IEnumerator SpawnWindGusts()
        {
            // Ends only through StopCoroutine. Each gust spawns at x = -12 as a child of this
            // object, with speed 10 to 20 and scale 0.4 to 1.0, and the next gust follows after 0
            // to 0.5 seconds.
            while (true) {
                var startY = _random.NextFloat(_bounds.min.y, _bounds.max.y);
                // gust of wind has arrived!
                GameObject gust = Instantiate(windGustPrefab, new Vector2(-12, startY), 
                    this.transform.rotation, this.gameObject.transform);
                gust.GetComponent<WindGustController>().SetSpeed(_random.NextFloat(10f, 20f));
                gust.GetComponent<WindGustController>().MultiplyScale(_random.NextFloat(0.4f, 1.0f));
                yield return new WaitForSeconds(_random.NextFloat(0f, 0.5f));
            }
        }
    }
}
