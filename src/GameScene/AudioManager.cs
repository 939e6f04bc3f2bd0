/*
 * Plays the game's music, sound effects and looping rocket-pack and wind audio in response to
 * EventManager events. Awake subscribes one handler per event type and looks up the player's
 * PlayerController, and OnDestroy removes the same handlers. The handlers start, pause, resume or
 * stop the four AudioSources, or fire one-shot clips on fxSource. Update polls player and game
 * state each frame to start or fade the rocket-pack loop and to chime once per countdown second.
 * The VolumeFade coroutine shares the _isFadingRocketPack flag with Update.
 */
using RocketMan.Common;
using RocketMan.GameScene.GamePlay;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RocketMan.GameScene
{
    public class AudioManager : MonoBehaviour
    {
        private PlayerController _player;

        public AudioSource musicSource;
        public AudioSource fxSource;
        public AudioSource rocketPackSource;
        public AudioSource windSource;

        public AudioClip buttonClickedClip, weaponFiredClip, enemyHitByBulletClip, enemyHitByPlayerClip, powerUpCollectedClip, countdownTimerClip, countdownStartClip, gameOverClip;

        /// <summary>
        /// Per-clip volume scales passed to PlayOneShot; the button click has no scale of its own
        /// and plays at the default.
        /// </summary>
        public float weaponFiredVolume = 1.0f, enemyHitByBulletVolume = 1.0f, enemyHitByPlayerVolume = 1.0f, powerUpCollectedVolume = 1.0f, countdownTimerVolume = 1.0f, countdownStartVolume = 1.0f, gameOverVolume = 1.0f;
        /// <summary>
        /// Set while VolumeFade runs, so that Update does not start a new rocket-pack fade on every
        /// frame the player isn't flying.
        /// </summary>
        private bool _isFadingRocketPack = false;
        /// <summary>
        /// Whole seconds of the start countdown that have already chimed, so each second plays the
        /// timer clip only once.
        /// </summary>
        HashSet<int> _countdownChimesPlayed = new HashSet<int>();
        void Awake()
        {
            // Register event listeners
            EventManager.RegisterListener(RocketManEventType.ButtonClicked, OnButtonClicked);
            EventManager.RegisterListener(RocketManEventType.WeaponFired, OnWeaponFired);
            EventManager.RegisterListener(RocketManEventType.EnemyHitByBullet, OnEnemyHitByBullet);
            EventManager.RegisterListener(RocketManEventType.EnemyHitByPlayer, OnEnemyHitByPlayer);
            EventManager.RegisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.RegisterListener(RocketManEventType.GameStarted, OnGameStarted);
            EventManager.RegisterListener(RocketManEventType.GameOver, OnGameOver);
            EventManager.RegisterListener(RocketManEventType.GamePaused, OnGamePaused);
            EventManager.RegisterListener(RocketManEventType.GameUnpaused, OnGameUnpaused);
            EventManager.RegisterListener(RocketManEventType.WindStartedBlowing, OnWindStartedBlowing);
            EventManager.RegisterListener(RocketManEventType.WindStoppedBlowing, OnWindStoppedBlowing);
            // An object tagged as the player, with a PlayerController, must exist at Awake,
            // because Update reads its State every frame.
            _player = GameObject.FindGameObjectWithTag(Tags.PLAYER).GetComponent<PlayerController>();
        }
        void OnDestroy()
        {
            // Unregister all event listeners
            EventManager.UnregisterListener(RocketManEventType.ButtonClicked, OnButtonClicked);
            EventManager.UnregisterListener(RocketManEventType.WeaponFired, OnWeaponFired);
            EventManager.UnregisterListener(RocketManEventType.EnemyHitByBullet, OnEnemyHitByBullet);
            EventManager.UnregisterListener(RocketManEventType.EnemyHitByPlayer, OnEnemyHitByPlayer);
            EventManager.UnregisterListener(RocketManEventType.PowerUpCollected, OnPowerUpCollected);
            EventManager.UnregisterListener(RocketManEventType.GameStarted, OnGameStarted);
            EventManager.UnregisterListener(RocketManEventType.GameOver, OnGameOver);
            EventManager.UnregisterListener(RocketManEventType.GamePaused, OnGamePaused);
            EventManager.UnregisterListener(RocketManEventType.GameUnpaused, OnGameUnpaused);
            EventManager.UnregisterListener(RocketManEventType.WindStartedBlowing, OnWindStartedBlowing);
            EventManager.UnregisterListener(RocketManEventType.WindStoppedBlowing, OnWindStoppedBlowing);
        }
        private void Update()
        {
            // The pause check matters because a paused source reports isPlaying as false. Without
            // it, this line would restart the loop that OnGamePaused just paused.
            if (_player.State == PlayerState.Flying && !rocketPackSource.isPlaying && GameManager.State != GameState.Paused)
            {
                rocketPackSource.Play();
            }
            else if (_player.State != PlayerState.Flying && rocketPackSource.isPlaying && !_isFadingRocketPack)
            {
                // A 0.05 s fade stops the loop quickly without an abrupt cut.
                StartCoroutine(VolumeFade(rocketPackSource, 0.0f, 0.05f));
            }


            if (GameManager.State == GameState.Starting)
            {
                // Rounding up maps the remaining time to a countdown number, so the chime fires
                // when each new number is reached; for example, 2.3 s gives 3 and 1.9 s gives 2.
                var secondsLeft = (int)System.Math.Ceiling(GameManager.SecondsTillGameStart);
                if (!_countdownChimesPlayed.Contains(secondsLeft))
                {
                    fxSource.PlayOneShot(countdownTimerClip, countdownTimerVolume);
                    _countdownChimesPlayed.Add(secondsLeft);
                }
            }
        }



        void OnWindStoppedBlowing(RocketManEvent e)
        {
            // Fades the wind out over two seconds, after which VolumeFade stops it and restores
            // its volume for the next Play.
            StartCoroutine(VolumeFade(windSource, 0.0f, 2.0f));
        }
        void OnWindStartedBlowing(RocketManEvent e)
        {
            windSource.Play();
        }
        void OnGameStarted(RocketManEvent e)
        {
            fxSource.PlayOneShot(countdownStartClip, countdownStartVolume);
            musicSource.Play();
        }
        void OnGameOver(RocketManEvent e)
        {
            musicSource.Stop();
            windSource.Stop();
            fxSource.PlayOneShot(gameOverClip, gameOverVolume);
        }

        void OnGamePaused(RocketManEvent e)
        {
            musicSource.Pause();
            windSource.Pause();
            rocketPackSource.Pause();
        }

        void OnGameUnpaused(RocketManEvent e)
        {
            musicSource.UnPause();
            windSource.UnPause();
            rocketPackSource.UnPause();
        }

        void OnPowerUpCollected(RocketManEvent e)
        {
            fxSource.PlayOneShot(powerUpCollectedClip, powerUpCollectedVolume);
        }

        void OnEnemyHitByPlayer(RocketManEvent e)
        {
            // While the Invincibility power-up is held, ramming an enemy plays the bullet-hit clip
            // rather than the player-hit clip.
            if (PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.Invincibility))
            {
                fxSource.PlayOneShot(enemyHitByBulletClip, enemyHitByBulletVolume);
            }
            else
            {
                fxSource.PlayOneShot(enemyHitByPlayerClip, enemyHitByPlayerVolume);
            }
        }

        void OnEnemyHitByBullet(RocketManEvent e)
        {
            fxSource.PlayOneShot(enemyHitByBulletClip, enemyHitByBulletVolume);
        }

        void OnWeaponFired(RocketManEvent e)
        {
            fxSource.PlayOneShot(weaponFiredClip, weaponFiredVolume);
        }

        void OnButtonClicked(RocketManEvent e)
        {
            fxSource.PlayOneShot(buttonClickedClip);
        }

        /// <summary>
        /// Moves audioSource's volume linearly toward endVolume over fadeLength seconds of
        /// Time.time, one step per frame. For example, fading from 0.8 to 0 over 2 s gives a volume
        /// of 0.8 - 0.8 × 0.25 = 0.6 after 0.5 s. Because it uses Time.time, it follows the game's
        /// time scale.
        /// </summary>
        IEnumerator VolumeFade(AudioSource audioSource, float endVolume, float fadeLength)
        {
            _isFadingRocketPack = true;
            float startVolume = audioSource.volume;
            float startTime = Time.time;

            while (Time.time < startTime + fadeLength)
            {
                audioSource.volume = startVolume + (endVolume - startVolume) * ((Time.time - startTime) / fadeLength);
                yield return null;
            }

            if (endVolume == 0.0f)
            {
                audioSource.volume = startVolume; // restore the original volume, then stop, so the next play starts at full volume
                audioSource.Stop();
            }
            _isFadingRocketPack = false;
        }
    }
}
