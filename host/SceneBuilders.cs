// The host's part: builds the game's two scenes in code, as the engine would load them from scene
// files, with the scripts attached and their inspector fields set. Objects are named after the
// field that holds them, so typed commands can name them.
using System;
using System.Collections.Generic;
using System.Linq;
using RocketMan.Common;
using RocketMan.GameScene;
using RocketMan.GameScene.GamePlay;
using RocketMan.GameScene.Input;
using RocketMan.GameScene.UI;
using RocketMan.MainMenuScene;
using UnityEngine;
using UnityEngine.UI;
using GameAudioManager = RocketMan.GameScene.AudioManager;
using GameUIManager = RocketMan.GameScene.UI.UIManager;
using MenuAudioManager = RocketMan.MainMenuScene.AudioManager;
using MenuUIManager = RocketMan.MainMenuScene.UIManager;

namespace RocketMan.Host
{
    /// <summary>
    /// Each builder only creates objects. Engine.Load runs it with building flagged, so Awake and
    /// OnEnable wait until the whole scene exists and then reach only the objects that are active.
    /// </summary>
    public static class SceneBuilders
    {
        /// <summary>
        /// Must run before Engine.Start, which throws KeyNotFoundException for a scene name that
        /// has no builder.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene(RocketMan.Common.Scenes.MAIN_MENU, BuildMainMenu);
            Engine.RegisterScene(RocketMan.Common.Scenes.GAME, BuildGame);
        }

        private static void BuildMainMenu()
        {
            AddCamera();
            // The canvas spans the screen. The x and y given to children are anchored positions
            // relative to their parent, so dialog content is placed around the dialog's centre.
            var canvas = Ui("canvas", null, 0, 0, Screen.width, Screen.height).transform;

            // The manager sits outside the canvas and reaches its widgets only through the fields
            // set below.
            var menu = new GameObject("UIManager").AddComponent<MenuUIManager>();
            menu.highScoreText = Label("highScoreText", canvas, 640, 600);
            menu.lastScoreText = Label("lastScoreText", canvas, 640, 570);
            menu.startNewGameButton = NewButton("startNewGameButton", canvas, 640, 400, "Start New Game");
            menu.howToPlayButton = NewButton("howToPlayButton", canvas, 640, 340, "How To Play");
            menu.rankingsButton = NewButton("rankingsButton", canvas, 640, 280, "Rankings");

            var howToPlay = Ui("howToPlayDialog", canvas, 640, 360, 600, 400);
            // Both dialogs have a child named closeButton; Click picks the first active one, so it
            // works on whichever dialog is open.
            howToPlay.AddComponent<HowToPlayDialogController>().closeButton = NewButton("closeButton", howToPlay.transform, 0, -160, "Close");
            Label("howToPlayText", howToPlay.transform, 0, 40, "Hold thrust to fly, fire at enemies, collect power-ups, stay on screen.");
            // Hidden during the build, so its controller stays unawoken until the dialog is first
            // shown and the engine wakes it.
            howToPlay.SetActive(false);
            menu.howToPlayDialog = howToPlay;

            var rankings = Ui("rankingsDialog", canvas, 640, 360, 600, 500);
            var rankingsController = rankings.AddComponent<RankingsDialogController>();
            rankingsController.closeButton = NewButton("closeButton", rankings.transform, 0, -220, "Close");
            rankingsController.fetchingResultsPlaceholderText = Label("fetchingResultsPlaceholderText", rankings.transform, 0, 0, "Fetching results...");
            rankingsController.leaderboard = Ui("leaderboard", rankings.transform, 0, 0, 500, 400);
            // The row is built like any scene object and then taken out of the scene as a prefab,
            // so it is neither updated nor listed by show. Copies made from it get their fields
            // pointed at their own children.
            rankingsController.leaderboardRowPrefab = Engine.MakePrefab(LeaderboardRow());
            rankings.SetActive(false);
            menu.rankingsDialog = rankings;

            var rankingText = Label("rankingText", canvas, 640, 520);
            // The flag image is a sibling on the canvas, not a child of rankingText, and is
            // reached only through _flagImage.
            rankingText.gameObject.AddComponent<RankingTextController>()._flagImage = Ui("_flagImage", canvas, 500, 520, 30, 20, typeof(Image)).GetComponent<Image>();

            var audio = new GameObject("AudioManager").AddComponent<MenuAudioManager>();
            audio.fxSource = Source("fxSource", audio.transform, null);
            audio.buttonClickedClip = new AudioClip("buttonClicked");

            Label("localeText", canvas, 640, 60).gameObject.AddComponent<PreciseLocaleText>();
        }

        private static GameObject LeaderboardRow()
        {
            // The row's local y of 180 carries into every copy made without a position.
            var row = Ui("leaderboardRow", null, 0, 180, 500, 22);
            var controller = row.AddComponent<RankingsRowController>();
            controller.rankingText = Label("rankingText", row.transform, -200, 0);
            controller.flagImage = Ui("flagImage", row.transform, -150, 0, 30, 20, typeof(Image)).GetComponent<Image>();
            controller.playerInitialsText = Label("playerInitialsText", row.transform, -60, 0);
            controller.scoreText = Label("scoreText", row.transform, 150, 0);
            return row;
        }

        private static void BuildGame()
        {
            AddCamera();
            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("PowerUpInventoryManager").AddComponent<PowerUpInventoryManager>();

            // The player rests exactly on the starting platform. Its 1-unit box centred at y -2.25
            // has its bottom at -2.75. The platform is centred at y -3 with height 0.5, so its top
            // is also -2.75.
            var player = Body("Player", null, new Vector2(-2f, -2.25f), new Vector2(1f, 1f), Tags.PLAYER, Layers.PLAYER);
            player.AddComponent<Animator>();
            var playerController = player.AddComponent<PlayerController>();
            playerController.bulletSpawnPoint = new GameObject("bulletSpawnPoint").transform;
            playerController.bulletSpawnPoint.SetParent(player.transform, false);
            // The spawn point is 0.75 to the right of the player's centre, so bullets start at
            // world (-1.25, -2.25) while the player has not moved.
            playerController.bulletSpawnPoint.localPosition = new Vector3(0.75f, 0f, 0f);

            var startingPlatform = Body("startingPlatform", null, new Vector2(0f, -3f), new Vector2(4f, 0.5f), Tags.PLATFORM, Layers.PLATFORM);
            startingPlatform.transform.localScale = new Vector3(4f, 1f, 1f);
            startingPlatform.AddComponent<PlatformController>();

            // Prefabs for spawned things are built at the origin and taken out of the scene; the
            // managers below hold them and make copies.
            var platform = Engine.MakePrefab(Body("platform", null, new Vector2(), new Vector2(4f, 0.5f), Tags.PLATFORM, Layers.PLATFORM));
            platform.AddComponent<PlatformController>();
            new GameObject("PlatformManager").AddComponent<PlatformManager>().platformPrefab = platform;

            var enemy = Engine.MakePrefab(Body("enemy", null, new Vector2(), new Vector2(1f, 1f), "Untagged", Layers.ENEMY));
            enemy.AddComponent<Animator>().AddState("EnemyExplode", 0.5f, "DestroyEnemy");
            enemy.AddComponent<EnemyController>();
            new GameObject("EnemyManager").AddComponent<EnemyManager>().enemyPrefab = enemy;

            // Select is lazy: the prefabs, one per PowerUpType value in declaration order, are
            // created only when ToArray runs below, and enumerating the query again would create a
            // second set.
            var powerUpPrefabs = Enum.GetValues<PowerUpType>().Select(type =>
            {
                var powerUp = Engine.MakePrefab(Body($"powerUp{type}", null, new Vector2(), new Vector2(0.8f, 0.8f), "Untagged", "Default"));
                powerUp.AddComponent<Animator>();
                powerUp.AddComponent<PowerUpController>().type = type;
                return powerUp;
            });
            new GameObject("PowerUpManager").AddComponent<PowerUpManager>().powerUpPrefabs = powerUpPrefabs.ToArray();

            var bullet = Engine.MakePrefab(Body("bullet", null, new Vector2(), new Vector2(0.4f, 0.2f), "Untagged", Layers.BULLET));
            bullet.AddComponent<BulletController>();
            new GameObject("BulletManager").AddComponent<BulletManager>().bulletPrefab = bullet;

            // The gust has a rigidbody and a sprite but, unlike Body objects, no collider and no
            // tag or layer set.
            var gust = Engine.MakePrefab(new GameObject("windGust", typeof(Rigidbody2D), typeof(WindGustController)));
            gust.AddComponent<SpriteRenderer>().size = new Vector2(2f, 0.2f);
            new GameObject("WindManager").AddComponent<WindManager>().windGustPrefab = gust;

            var background = new GameObject("GameSceneBackgroundManager").AddComponent<GameSceneBackgroundManager>();
            // This is the width of the camera's view in world units, so one tile fills the screen.
            // With orthographicSize 5 and aspect 1.6 it is 2 × 5 × 1.6 = 16, and the tiles sit at
            // x 0 and 16. Camera.main relies on the tag set in AddCamera.
            var tileWidth = 2f * Camera.main.orthographicSize * Camera.main.aspect;
            for (var i = 0; i < 2; i++)
            {
                var tile = new GameObject($"backgroundTile{i + 1}");
                tile.transform.SetParent(background.transform, false);
                // At z 10 the tiles lie behind objects at z 0, as seen from the camera at z -10.
                tile.transform.position = new Vector3(tileWidth * i, 0f, 10f);
                tile.tag = Tags.BACKGROUND_TILE;
                tile.AddComponent<SpriteRenderer>().size = new Vector2(tileWidth, 2f * Camera.main.orthographicSize);
            }

            var audio = new GameObject("AudioManager").AddComponent<GameAudioManager>();
            audio.musicSource = Source("musicSource", audio.transform, "music");
            audio.fxSource = Source("fxSource", audio.transform, null);
            audio.rocketPackSource = Source("rocketPackSource", audio.transform, "jetpack");
            audio.windSource = Source("windSource", audio.transform, "wind");
            audio.buttonClickedClip = new AudioClip("buttonClicked");
            audio.weaponFiredClip = new AudioClip("weaponFired");
            audio.enemyHitByBulletClip = new AudioClip("enemyHitByBullet");
            audio.enemyHitByPlayerClip = new AudioClip("enemyHitByPlayer");
            audio.powerUpCollectedClip = new AudioClip("powerUpCollected");
            audio.countdownTimerClip = new AudioClip("countdownTimer");
            audio.countdownStartClip = new AudioClip("countdownStart");
            audio.gameOverClip = new AudioClip("gameOver");

            var canvas = Ui("canvas", null, 0, 0, Screen.width, Screen.height).transform;
            // After NewButton's default 160 by 40, the button is resized to 64 by 64. It is handed
            // to MobileInputManager as a RectTransform.
            var pauseButton = NewButton("pauseButton", canvas, 40, 680, "||");
            ((RectTransform)pauseButton.transform).sizeDelta = new Vector2(64, 64);
            pauseButton.gameObject.AddComponent<PauseButtonController>();

            new GameObject("KeyboardInputManager").AddComponent<KeyboardInputManager>();
            new GameObject("KeyboardInputManager2").AddComponent<KeyboardInputManager2>();
            var mobileInput = new GameObject("MobileInputManager").AddComponent<MobileInputManager>();
            mobileInput.pauseButton = (RectTransform)pauseButton.transform;

            Label("scoreText", canvas, 200, 690).gameObject.AddComponent<ScoreTextController>();
            Label("fuelText", canvas, 400, 690).gameObject.AddComponent<FuelLevelTextController>();
            Label("speedText", canvas, 600, 690).gameObject.AddComponent<GameSpeedTextController>();
            Label("messageText", canvas, 640, 600).gameObject.AddComponent<MessageTextController>();
            var icons = Ui("powerUpIcons", canvas, 900, 690, 200, 20).AddComponent<PowerUpIconsController>();
            // Icons exist only for power-ups whose configuration has a positive Duration. ToList
            // runs the query at once, so each icon prefab is made one time.
            icons.powerUpIconPrefabs = Configuration.POWER_UP_CONFIGURATIONS.Where(c => c.Duration > 0).Select(c =>
            {
                var icon = Engine.MakePrefab(Ui($"icon{c.Type}", null, 0, 0, 20, 20, typeof(Image)));
                icon.AddComponent<PowerUpIconImageController>().type = c.Type;
                return icon.GetComponent<Image>();
            }).ToList();

            var devTools = Ui("accelerationDevTools", canvas, 1150, 200, 200, 300).AddComponent<AccelerationDevToolsController>();
            devTools.playerController = playerController;
            devTools.inputManager = mobileInput;
            devTools.sensitivityText = Label("sensitivityText", devTools.transform, 0, 120);
            devTools.smoothingText = Label("smoothingText", devTools.transform, 0, 90);
            devTools.tiltRangeText = Label("tiltRangeText", devTools.transform, 0, 60);
            devTools.activeThresholdText = Label("activeThresholdText", devTools.transform, 0, 30);
            var tuning = new Dictionary<string, Action>
            {
                ["IncreaseSmoothing"] = devTools.IncreaseSmoothing, ["DecreaseSmoothing"] = devTools.DecreaseSmoothing,
                ["IncreaseSensitivity"] = devTools.IncreaseSensitivity, ["DecreaseSensitivity"] = devTools.DecreaseSensitivity,
                ["IncreaseTiltRange"] = devTools.IncreaseTiltRange, ["DecreaseTiltRange"] = devTools.DecreaseTiltRange,
                ["IncreaseActiveThreshold"] = devTools.IncreaseActiveThreshold, ["DecreaseActiveThreshold"] = devTools.DecreaseActiveThreshold,
            };
            // Stacks the tuning buttons downward from the panel's centre, 20 pixels apart, so the
            // eighth sits at y -140.
            var row = 0;
            foreach (var entry in tuning)
            {
                // Each button is named after its action so that a typed click can reach it. A
                // foreach variable is fresh on every pass, so each listener calls its own entry.
                NewButton(entry.Key, devTools.transform, 0, -20 * row++, entry.Key).onClick.AddListener(() => entry.Value());
            }

            var ui = new GameObject("UIManager").AddComponent<GameUIManager>();
            // UIManager gets the pause button and every dialog; all dialogs but the countdown
            // start hidden.
            ui.pauseButton = pauseButton;

            var pause = Dialog("pauseDialog", canvas);
            var pauseController = pause.AddComponent<PauseDialogController>();
            pauseController.continueButton = NewButton("continueButton", pause.transform, 0, 40, "Continue");
            pauseController.endGameButton = NewButton("endGameButton", pause.transform, 0, -40, "End Game");
            ui.pauseDialog = pause;

            var confirm = Dialog("endGameConfirmationDialog", canvas);
            var confirmController = confirm.AddComponent<EndGameConfirmationDialogController>();
            Label("confirmationText", confirm.transform, 0, 80, "End this game?");
            confirmController.confirmButton = NewButton("confirmButton", confirm.transform, -80, -40, "Yes");
            confirmController.cancelButton = NewButton("cancelButton", confirm.transform, 80, -40, "No");
            ui.endGameConfirmationDialog = confirm;

            var start = Dialog("startGameCountdownDialog", canvas);
            var startController = start.AddComponent<StartGameDialogController>();
            startController.titleText = Label("titleText", start.transform, 0, 80);
            startController.countdownText = Label("countdownText", start.transform, 0, 0);
            // The countdown dialog is the only dialog left active, so its controller is the only
            // dialog controller woken when the scene loads.
            start.SetActive(true);
            ui.startGameCountdownDialog = start;

            var gameOver = Dialog("gameOverDialog", canvas);
            gameOver.AddComponent<GameOverDialogController>().titleText = Label("titleText", gameOver.transform, 0, 0);
            ui.gameOverDialog = gameOver;

            var highScore = Dialog("highScoreDialog", canvas);
            var highScoreController = highScore.AddComponent<HighScoreDialogController>();
            Label("newHighScoreText", highScore.transform, 0, 120, "New high score! Your initials:");
            highScoreController.letterOneText = Label("letterOneText", highScore.transform, -60, 40);
            highScoreController.letterTwoText = Label("letterTwoText", highScore.transform, 0, 40);
            highScoreController.letterThreeText = Label("letterThreeText", highScore.transform, 60, 40);
            highScoreController.letterOneForwardButton = NewButton("letterOneForwardButton", highScore.transform, -60, 80, "^");
            highScoreController.letterOneBackwardButton = NewButton("letterOneBackwardButton", highScore.transform, -60, 0, "v");
            highScoreController.letterTwoForwardButton = NewButton("letterTwoForwardButton", highScore.transform, 0, 80, "^");
            highScoreController.letterTwoBackwardButton = NewButton("letterTwoBackwardButton", highScore.transform, 0, 0, "v");
            highScoreController.letterThreeForwardButton = NewButton("letterThreeForwardButton", highScore.transform, 60, 80, "^");
            highScoreController.letterThreeBackwardButton = NewButton("letterThreeBackwardButton", highScore.transform, 60, 0, "v");
            highScoreController.submitButton = NewButton("submitButton", highScore.transform, -80, -80, "Submit");
            highScoreController.dontBotherButton = NewButton("dontBotherButton", highScore.transform, 80, -80, "Don't Bother");
            ui.highScoreDialog = highScore;

            var failed = Dialog("saveHighScoreFailedDialog", canvas);
            var failedController = failed.AddComponent<SaveHighScoreFailedDialogController>();
            Label("saveFailedText", failed.transform, 0, 80, "Couldn't save your score.");
            failedController.tryAgainButton = NewButton("tryAgainButton", failed.transform, -80, -40, "Try Again");
            failedController.giveUpButton = NewButton("giveUpButton", failed.transform, 80, -40, "Give Up");
            ui.saveHighScoreFailedDialog = failed;
        }

        private static void AddCamera()
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            // The MainCamera tag lets Camera.main, used for the background tiles, find this
            // camera. At z -10, the scene at z 0 lies in front of it.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
        }

        /// <summary>A sprite with a box collider of the same size, a rigidbody, a tag and a layer.</summary>
        private static GameObject Body(string name, Transform parent, Vector2 position, Vector2 size, string tag, string layer)
        {
            var body = new GameObject(name, typeof(Rigidbody2D));
            body.transform.SetParent(parent, false);
            body.transform.position = position;
            body.tag = tag;
            // LayerMask.NameToLayer turns the layer name into its index; every name passed here
            // comes from Layers or is Default.
            body.layer = LayerMask.NameToLayer(layer);
            // Sprite and collider share one size, so what is drawn is what collides.
            body.AddComponent<SpriteRenderer>().size = size;
            body.AddComponent<BoxCollider2D>().size = size;
            return body;
        }

        private static AudioSource Source(string name, Transform parent, string clip)
        {
            var source = new GameObject(name, typeof(AudioSource)).GetComponent<AudioSource>();
            source.transform.SetParent(parent, false);
            source.clip = clip == null ? null : new AudioClip(clip);
            return source;
        }

        /// <summary>A UI object centred on x, y in screen pixels (relative to its parent).</summary>
        private static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
        {
            // RectTransform is listed first so the object's transform is a RectTransform, which
            // the cast on the next line relies on.
            var ui = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            var rect = (RectTransform)ui.transform;
            // Passing false for worldPositionStays keeps the anchored position relative to the new
            // parent; a null parent makes the object a root.
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return ui;
        }

        private static Text Label(string name, Transform parent, float x, float y, string text = "")
        {
            var label = Ui(name, parent, x, y, 400, 30, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        private static Button NewButton(string name, Transform parent, float x, float y, string caption)
        {
            var button = Ui(name, parent, x, y, 160, 40, typeof(Button)).GetComponent<Button>();
            // The caption is a child Text named label. Show prints it as part of the button line,
            // while Click finds the button by the button's own name, not by this label's name.
            Label("label", button.transform, 0, 0, caption);
            return button;
        }

        private static GameObject Dialog(string name, Transform canvas)
        {
            // Every dialog is 500 by 300 at canvas position (640, 360) and starts inactive;
            // SetActive during the build does not wake it.
            var dialog = Ui(name, canvas, 640, 360, 500, 300);
            dialog.SetActive(false);
            return dialog;
        }
    }
}
