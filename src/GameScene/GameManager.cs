/*
 * Runs the round's state machine and publishes score, speed and countdown as static properties
 * that other components poll each frame. Awake registers the event handlers, resets the statics,
 * freezes scaled time and enters Loading. Update then moves to Starting after 0.3 unscaled seconds
 * and counts down three seconds to InProgress. While the game is in progress, each frame raises
 * the speed, adds to the score and spends any speed-reset power-up. Pause, wind and game-over
 * events only change state, while ending the game or saving a high score writes PlayerPrefs and
 * loads the main menu.
 */
using RocketMan.Common;
using static RocketMan.Common.RocketManWebService;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RocketMan.GameScene
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// These statics outlive the scene, so Awake must reset every one of them when a new round
        /// loads.
        /// </summary>
        private static bool _isWindBlowing;
        private static float _countdownStart;

        public static float Score { get; private set; }

        /// <summary>
        /// The stored high score defaults to 0, so on a first play any positive score counts as
        /// beaten.
        /// </summary>
        public static bool IsHighScoreBeaten
        {
            get
            {
                return Score > PlayerPrefs.GetFloat(PlayerPrefKeys.HIGH_SCORE, 0f);
            }
        }

        public static float UnscaledSpeed { get; private set; }

        public static float ScaledSpeed { get; private set; }

        /// <summary>
        /// ResetSpeed sets both speeds to 5 (ratio 1); for example, wind with no slowdown halves
        /// ScaledSpeed, giving 0.5.
        /// </summary>
        public static float SpeedScale
        {
            get
            {
                return ScaledSpeed / UnscaledSpeed;
            }
        }

        /// <summary>
        /// Counts down from 3 to 0 in unscaled time, because scaled time is frozen until the
        /// countdown finishes.
        /// </summary>
        public static float SecondsTillGameStart { get; private set; }

        public static GameState State { get; private set; }

        void Awake()
        {
            EventManager.RegisterListener(RocketManEventType.GameOver, OnGameOver);
            EventManager.RegisterListener(RocketManEventType.GameEnded, OnGameEnded);
            EventManager.RegisterListener(RocketManEventType.GamePaused, OnGamePaused);
            EventManager.RegisterListener(RocketManEventType.GameUnpaused, OnGameUnpaused);
            EventManager.RegisterListener(RocketManEventType.WindStartedBlowing, OnWindStartedBlowing);
            EventManager.RegisterListener(RocketManEventType.WindStoppedBlowing, OnWindStoppedBlowing);
            EventManager.RegisterListener(RocketManEventType.SaveHighScoreRequested, OnSaveHighScoreRequested);

            _isWindBlowing = false;

            // The delay is measured on the unscaled clock because timeScale is 0 from the end of
            // Awake.
            _countdownStart = Time.unscaledTime + 0.3f;

            State = GameState.Loading;
            Score = 0f;

            ResetSpeed();

            SecondsTillGameStart = 3f;
            // Freezing scaled time stops physics and Time.deltaTime-driven movement until
            // CountdownToGameStart restores it.
            Time.timeScale = 0f;
        }

        void OnDestroy()
        {
            EventManager.UnregisterListener(RocketManEventType.GameOver, OnGameOver);
            EventManager.UnregisterListener(RocketManEventType.GameEnded, OnGameEnded);
            EventManager.UnregisterListener(RocketManEventType.GamePaused, OnGamePaused);
            EventManager.UnregisterListener(RocketManEventType.GameUnpaused, OnGameUnpaused);
            EventManager.UnregisterListener(RocketManEventType.WindStartedBlowing, OnWindStartedBlowing);
            EventManager.UnregisterListener(RocketManEventType.WindStoppedBlowing, OnWindStoppedBlowing);
            EventManager.UnregisterListener(RocketManEventType.SaveHighScoreRequested, OnSaveHighScoreRequested);
        }

        void Update()
        {
            // Only InProgress advances speed and score, so Paused, GameOver and Loading all leave
            // them untouched.
            if (State == GameState.Loading && Time.unscaledTime >= _countdownStart)
            {
                State = GameState.Starting;
            }
            else if (State == GameState.Starting)
            {
                CountdownToGameStart();
            }
            else if (State == GameState.InProgress)
            {
                IncreaseGameSpeed();
                UpdateScore();

                UseAvailablePowerUps();
            }
        }

        /// <summary>
        /// Only the state changes here; the scene stays loaded until GameEnded or a successful
        /// high-score save calls EndGame.
        /// </summary>
        private void OnGameOver(RocketManEvent e)
        {
            State = GameState.GameOver;
        }

        private void OnGameEnded(RocketManEvent e)
        {
            EndGame();
        }

        private void OnGamePaused(RocketManEvent e)
        {
            State = GameState.Paused;
            Time.timeScale = 0f;
        }

        private void OnGameUnpaused(RocketManEvent e)
        {
            // Unpausing always resumes InProgress, whatever state the game was in before the
            // pause.
            State = GameState.InProgress;
            Time.timeScale = 1f;
        }

        private void OnWindStartedBlowing(RocketManEvent e)
        {
            _isWindBlowing = true;
        }

        private void OnWindStoppedBlowing(RocketManEvent e)
        {
            _isWindBlowing = false;
        }

        private void OnSaveHighScoreRequested(RocketManEvent e)
        {
            // Initials come from PlayerPrefs, and the current Score is sent as it stands at the
            // moment of the request.
            var requestModel = new SaveScoreRequestModel()
            {
                DeviceId = SystemInfo.deviceUniqueIdentifier,
                Country = PreciseLocale.GetRegion(),
                PlayerInitials = PlayerPrefs.GetString(PlayerPrefKeys.PLAYER_INITIALS),
                Score = Score
            };

            // The response body is ignored; any successful save simply ends the game, storing the
            // scores and loading the menu.
            System.Action<SaveScoreResponseModel> responseCallback = (response) =>
            {
                EndGame();
            };

            // A failed save only raises SaveHighScoreFailed, so the scene stays and the game
            // doesn't end.
            System.Action<long, string> errorCallback = (responseCode, message) =>
            {
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.SaveHighScoreFailed));
            };

            // The request runs as a coroutine on this component, so it stops if the component is
            // destroyed.
            StartCoroutine(RocketManWebService.SaveScore(requestModel, responseCallback, errorCallback));
        }

        private void CountdownToGameStart()
        {
            // Clamping makes the last step land on exactly 0, which the equality check below
            // relies on; at 60 fps each frame removes about 0.0167.
            SecondsTillGameStart = Mathf.Clamp(SecondsTillGameStart - Time.unscaledDeltaTime, 0f, 3f);

            if (SecondsTillGameStart == 0f)
            {
                Time.timeScale = 1f;
                State = GameState.InProgress;
                EventManager.TriggerEvent(new RocketManEvent(RocketManEventType.GameStarted));
            }
        }

        private void UpdateScore()
        {
            // base 1 pt per second
            var scoreModifier = Time.deltaTime;

            // Turbo multiplies this frame's gain: with a modifier of 2 and deltaTime 0.02, the
            // score rises by 0.04.
            if (PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.PlayerTurbo))
            {
                scoreModifier *= PowerUpInventoryManager.Inventory[PowerUpType.PlayerTurbo].Modifier;
            }

            Score += scoreModifier;
        }

        private void IncreaseGameSpeed()
        {
            // The increase is 0.0002 times the current speed per frame, so 5 becomes 5.001; growth
            // is per frame, not per second.
            var speedModifier = ((UnscaledSpeed * 1.2f) - UnscaledSpeed) / 1000f;
            UnscaledSpeed = UnscaledSpeed + speedModifier;

            // A slowdown divides and wind halves, so unscaled 10 with a modifier of 2 and wind
            // blowing gives 2.5.
            var targetSpeed = PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.SpeedSlowDown) ?
                UnscaledSpeed / PowerUpInventoryManager.Inventory[PowerUpType.SpeedSlowDown].Modifier :
                UnscaledSpeed;

            if (_isWindBlowing)
            {
                targetSpeed = targetSpeed / 2;
            }

            ScaledSpeed = targetSpeed;
        }

        private void UseAvailablePowerUps()
        {
            // The UseItem callback restores the base speed, and any active slowdown is then
            // removed as well.
            if (PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.SpeedReset))
            {
                PowerUpInventoryManager.UseItem(PowerUpType.SpeedReset, (item) =>
                {
                    ResetSpeed();
                });

                if(PowerUpInventoryManager.Inventory.ContainsKey(PowerUpType.SpeedSlowDown))
                {
                    PowerUpInventoryManager.RemoveItem(PowerUpType.SpeedSlowDown);
                }
            }
        }

        /// <summary>
        /// Setting both to 5 makes SpeedScale exactly 1.
        /// </summary>
        private void ResetSpeed()
        {
            UnscaledSpeed = 5f;
            ScaledSpeed = 5f;
        }

        private void EndGame()
        {
            // The last score is stored before the comparison, and IsHighScoreBeaten reads the old
            // high score, so the new one is written only when it is strictly higher.
            PlayerPrefs.SetFloat(PlayerPrefKeys.LAST_SCORE, Score);

            if (IsHighScoreBeaten)
            {
                PlayerPrefs.SetFloat(PlayerPrefKeys.HIGH_SCORE, Score);
            }

            SceneManager.LoadScene(Scenes.MAIN_MENU);
        }
    }
}
