// The host's part, which the Unity editor's scene and prefabs hold in the game: builds the screens, the
// managers and the world, adds the prefabs and art that the level data names, and clicks and reads
// the screens for the typed commands. The tests build their scene with it too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Holds the parts that Click, Describe and the tests read after Build; every field is set in Build
/// before the root is activated, and canvas is where all screen and popup lookups begin.
/// </summary>
public class GameScene
{
    public UIController ui;
    public UIDialog dialog;
    public CustomToast toast;
    public WorldDispatcher world;
    public BallController ball;
    public Transform canvas;

    public static GameScene Build()
    {
        // Must come before World, whose Resources.Load calls for Prefabs/Coin and
        // Prefabs/Landscape find only what AddAssets has registered.
        AddAssets();
        var scene = new GameScene();
        // Built inactive, so that every field is set before Awake and OnEnable run, as in a loaded scene.
        var root = new GameObject("Scene");
        root.SetActive(false);
        var canvas = (RectTransform) Node("Canvas", root.transform, typeof(RectTransform)).transform;
        scene.canvas = canvas;
        // 1080 by 1920 is a 9:16 portrait canvas, the same ratio as the camera's aspect of 9/16
        // set in World.
        canvas.sizeDelta = new Vector2(1080, 1920);
        // Dialog and toast come first because MoneyManager and MainGameplayController below take
        // them as fields; they are also the canvas's first children, so Visible and Click visit
        // them before any screen.
        scene.dialog = Dialog(canvas);
        scene.toast = Toast(canvas);
        scene.world = World(root.transform, canvas);
        scene.ball = scene.world.ball;

        // All managers share one GameObject; their Awake calls, where MoneyManager,
        // ExternalLinksManager and MainGameplayController set their static Instance, wait for the
        // root's activation at the end.
        var managers = Node("Managers", root.transform);
        scene.ui = managers.AddComponent<UIController>();
        scene.ui.bannerHeight = 150;
        scene.ui.screens = Screens(canvas);
        var money = managers.AddComponent<MoneyManager>();
        money.coinSound = Sound(managers.transform, "CoinSound", AudioComponent.AudioType.SFX);
        money.dialog = scene.dialog;
        var links = managers.AddComponent<ExternalLinksManager>();
        links.instagramUrl = "https://www.instagram.com/";
        links.privacyPolicyUrl = "https://example.com/privacy";
        links.moreGamesUrl = "https://example.com/games";
        var gameplay = managers.AddComponent<MainGameplayController>();
        gameplay.world = scene.world;
        gameplay.toast = scene.toast;
        gameplay.dialog = scene.dialog;
        gameplay.goodJumpSound = Sound(managers.transform, "GoodJumpSound", AudioComponent.AudioType.SFX);

        // Activating the root wakes every component built above with its fields already filled; a
        // field set after this line would be missed by Awake and OnEnable.
        root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Runs the engine for that much game time, 60 frames a second.
    /// </summary>
    public static void Run(float seconds)
    {
        // The frame count is seconds times 60 rounded up, less 0.001 so float error cannot add a
        // frame: 0.5 s gives 29.999 and so 30 frames, 1/60 s gives 1 frame, and zero or negative
        // seconds give none.
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60 - 0.001f); i++)
            Engine.Frame();
    }

    /// <summary>
    /// Clicks the visible button of that name if it takes clicks; false when there is none.
    /// </summary>
    public bool Click(string name)
    {
        // Searches depth first from the canvas and takes the first match, so with two visible
        // ButtonClose nodes the one on LevelSelect, built before Settings, wins; only the
        // CanvasGroups on the button and its ancestors decide, and the listeners are invoked
        // directly rather than through an input event.
        var button = Visible(canvas).FirstOrDefault(t => t.name == name && t.GetComponent<Button>() && Clickable(t));
        button?.GetComponent<Button>().onClick.Invoke();
        return button != null;
    }

    /// <summary>
    /// The visible screens and popups, texts and buttons, the state and coins, and during a level
    /// the ball, the music and the platforms on the screen.
    /// </summary>
    public string Describe()
    {
        var visible = Visible(canvas).ToList();
        var text = new StringBuilder();
        // Screens are the visible nodes carrying a ShowHideBehaviour, listed by node name, which
        // for screens is their ScreenType name, such as MainMenu.
        text.AppendLine("Screens: " + string.Join(", ", visible.Where(t => t.GetComponent<ShowHideBehaviour>()).Select(t => t.name)));
        // Labels with empty text, such as a cleared hint or price, are left out.
        text.AppendLine("Texts: " + string.Join(" | ", visible.Select(t => t.GetComponent<Text>()?.text).Where(s => !string.IsNullOrEmpty(s))));
        text.AppendLine("Buttons: " + string.Join(", ", visible.Where(t => t.GetComponent<Button>() && Clickable(t)).Select(t => t.name)));
        text.AppendLine($"GameState: {GameState.Current}  Coins: {MoneyManager.Instance.Currency}");
        // Ball, music and platforms are shown in every state but Menu, including Ready, End and
        // Pause.
        if (GameState.Current != GameState.State.Menu)
        {
            // Invariant formatting keeps a dot as the decimal mark whatever the machine's culture.
            text.AppendLine(FormattableString.Invariant($"Ball: {ball.transform.position}  Music left: {world.gameMusic.TimeLeft:F1} s"));
            text.AppendLine("Platforms (left x, right x, top y): " + string.Join("  ", Platforms().Select(b => FormattableString.Invariant($"[{b.min.x:F2}, {b.max.x:F2}, {b.max.y:F2}]"))));
        }
        return text.ToString();
    }

    /// <summary>
    /// The bounds of PlatformManager's platforms that are on the screen, left to right.
    /// </summary>
    private IEnumerable<Bounds> Platforms()
    {
        // Reads PlatformManager's private platforms field by reflection; if the field is renamed
        // GetField returns null and the call throws, and if its type changes the cast throws.
        var platforms = (IEnumerable<(BoundsInt, Collider2D)>) typeof(PlatformManager)
            .GetField("platforms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(world.platformManager);
        Camera camera = world.gameCamera;
        // Half the visible width is orthographicSize times aspect: 5 × 9/16 = 2.8125, so with the
        // camera at x 0 a platform counts if any part lies strictly between -2.8125 and 2.8125.
        float halfWidth = camera.orthographicSize * camera.aspect;
        return platforms.Select(p => p.Item2.bounds)
            .Where(b => b.max.x > camera.transform.position.x - halfWidth && b.min.x < camera.transform.position.x + halfWidth);
    }

    /// <summary>
    /// Walks depth first, parent before children; an inactive node or a CanvasGroup with alpha
    /// exactly 0 drops its whole subtree, which is how a hidden popup and its buttons vanish.
    /// Without a CanvasGroup the comparison is null == 0, which is false, so the node stays.
    /// </summary>
    private static IEnumerable<Transform> Visible(Transform node)
    {
        if (!node.gameObject.activeSelf || node.GetComponent<CanvasGroup>()?.alpha == 0)
            return Enumerable.Empty<Transform>();
        return new[] { node }.Concat(node.Cast<Transform>().SelectMany(Visible));
    }

    /// <summary>
    /// Climbs to the root: every CanvasGroup on the way must be both interactable and blocking
    /// raycasts, a node without one passes, and stepping past the top (null) ends in true.
    /// </summary>
    private static bool Clickable(Transform node) => node == null
        || (node.GetComponent<CanvasGroup>() is not CanvasGroup group || group.interactable && group.blocksRaycasts) && Clickable(node.parent);

    #region Screens

    /// <summary>
    /// Builds each screen with the children its component's fields name and returns them in the
    /// order MainMenu, LevelSelect, Settings, LevelLoading, BallSelect, Subscription, Gameplay.
    /// </summary>
    private static UIScreen[] Screens(Transform canvas)
    {
        var menu = Screen<MainMenuUI>(canvas, UIController.ScreenType.MainMenu);
        menu.bannerZone = Banner(menu);
        // Each name is also a parameterless method on MainMenuUI that the button calls; a name
        // with no such method makes Delegate.CreateDelegate throw while building.
        Buttons(menu, "ButtonPlay", "ButtonBalls", "ButtonVIP", "ButtonSettings", "ButtonInstagram");
        // Find needs ButtonVIP as a direct child, which Buttons just made it.
        menu.buttonVip = Find(menu.transform, "ButtonVIP");
        menu.audioVisualizer = Node("Visualizer", menu.transform, typeof(AudioSource)).AddComponent<AudioVisualizer>();
        menu.audioVisualizer.source = menu.audioVisualizer.GetComponent<AudioSource>();
        // Four empty bar nodes; AudioVisualizer spreads its 64 spectrum bands over however many
        // bars it gets.
        menu.audioVisualizer.bars = Enumerable.Range(0, 4).Select(i => Node("Bar", menu.audioVisualizer.transform).transform).ToArray();
        // Two logos, one tagged en and one ru, labelled like "logo (en)" so Describe shows which
        // is visible.
        foreach (var language in new[] { "en", "ru" })
            Label(menu.transform, "Logo_" + language, "logo (" + language + ")").AddComponent<LanguageSpecificObject>().thisLanguageCode = language;

        var select = Screen<LevelSelectUI>(canvas, UIController.ScreenType.LevelSelect);
        select.bannerZone = Banner(select);
        select.levelNameText = Label(select.transform, "LevelName", "").GetComponent<Text>();
        Buttons(select, "ButtonClose", "ButtonLevelPrev", "ButtonLevelNext");
        // One labelled slide per Difficulty value, in the enum's order.
        select.difficultySlides = Enum.GetValues<LevelsData.Difficulty>()
            .Select(d => new LevelSelectUI.DifficultySlide { difficulty = d, slide = Label(select.transform, "Difficulty", d.ToString()) }).ToArray();
        // Unlocked and Complete both map to ButtonStart, so two separate ButtonStart buttons are
        // made, each calling LevelSelectUI's method of that name.
        var statusButtons = new Dictionary<LevelsData.Status, string> {
            { LevelsData.Status.Unlocked, "ButtonStart" }, { LevelsData.Status.Complete, "ButtonStart" },
            { LevelsData.Status.Locked, "ButtonUnlock" }, { LevelsData.Status.AdsLocked, "ButtonAds" },
            { LevelsData.Status.VIP, "ButtonSubscribe" }
        };
        select.statuses = statusButtons.Select(s => new LevelSelectUI.StatusElements {
            status = s.Key,
            statusText = Label(select.transform, "Status", "status: " + s.Key),
            mainButton = Buttons(select, s.Value)[0]
        }).ToArray();
        // The price label is a child of the ButtonUnlock button, found among the screen's direct
        // children.
        select.unlockText = Label(Find(select.transform, "ButtonUnlock").transform, "Price", "").GetComponent<Text>();
        select.enoughCoinsSound = Sound(select.transform, "UnlockSound", AudioComponent.AudioType.SFX);

        var settings = Screen<SettingsUI>(canvas, UIController.ScreenType.Settings);
        settings.bannerZone = Banner(settings);
        Buttons(settings, "ButtonClose", "ButtonRateUs", "ButtonSubscription", "ButtonPolicy", "ButtonMoreGames");
        AudioButton(settings.transform, "ButtonSound", AudioComponent.AudioType.SFX);
        AudioButton(settings.transform, "ButtonMusic", AudioComponent.AudioType.Music);

        var loading = Screen<LevelLoadingUI>(canvas, UIController.ScreenType.LevelLoading);
        loading.bannerZone = Banner(loading);
        loading.hintText = Label(loading.transform, "Hint", "").GetComponent<Text>();
        loading.hintMessages = new[] { "hint_1", "hint_2", "hint_3" };
        loading.neonParts = Enumerable.Range(0, 4).Select(i => Node("Neon", loading.transform)).ToArray();

        // These three screens need no component of their own; BallSelect and Subscription each get
        // a ShowPrevious button, Gameplay gets none.
        var plain = new[] { UIController.ScreenType.BallSelect, UIController.ScreenType.Subscription, UIController.ScreenType.Gameplay }
            .Select(type => Screen<UIScreen>(canvas, type)).ToArray();
        foreach (var screen in plain.Take(2))
            Button(screen.transform, "ShowPrevious", () => UIController.Instance.ShowPrevious());

        return new UIScreen[] { menu, select, settings, loading }.Concat(plain).ToArray();
    }

    /// <summary>
    /// The node is named after the screen type and carries the CanvasGroup that Visible and
    /// Clickable test to hide or block the screen.
    /// </summary>
    private static T Screen<T>(Transform canvas, UIController.ScreenType type) where T : UIScreen
    {
        var screen = Node(type.ToString(), canvas, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<T>();
        screen.type = type;
        return screen;
    }

    private static LayoutElement Banner(Component screen) => Node("BannerZone", screen.transform).AddComponent<LayoutElement>();

    /// <summary>
    /// The Yes and No buttons get no listener here, and each option has its own ClickSound node.
    /// </summary>
    private static UIDialog Dialog(Transform canvas)
    {
        var dialog = Popup<UIDialog>(canvas, "Dialog");
        dialog.mainText = Label(dialog.transform, "Message", "").GetComponent<Text>();
        dialog.buttons = new[] { UIDialog.OptionType.Yes, UIDialog.OptionType.No }.Select(type => new UIDialog.Button {
            type = type,
            UIButton = Button(dialog.transform, "Button" + type, null).GetComponent<Button>(),
            clickSound = Sound(dialog.transform, "ClickSound", AudioComponent.AudioType.SFX)
        }).ToArray();
        var animation = dialog.gameObject.AddComponent<PopupAnimationScale>();
        animation.scaleTarget = (RectTransform) dialog.transform;
        animation.showParams = new PopupAnimationScale.Instruction { time = 0.25f, ease = Ease.OutQuad, scale = Vector3.zero };
        animation.hideParams = new PopupAnimationScale.Instruction { time = 0.2f, ease = Ease.InQuad, scale = Vector3.zero };
        return dialog;
    }

    private static CustomToast Toast(Transform canvas)
    {
        var toast = Popup<CustomToast>(canvas, "Toast");
        toast.text = Label(toast.transform, "Message", "").GetComponent<Text>();
        var animation = toast.gameObject.AddComponent<PopupAnimationMove>();
        animation.moveTarget = (RectTransform) toast.transform;
        animation.showParams = new PopupAnimationMove.Instruction { time = 0.25f, ease = Ease.OutQuad, offset = new Vector2(0, -200) };
        animation.hideParams = new PopupAnimationMove.Instruction { time = 0.25f, ease = Ease.InQuad, offset = new Vector2(0, -200) };
        return toast;
    }

    /// <summary>
    /// Popups start hidden, as they are saved in the scene.
    /// </summary>
    private static T Popup<T>(Transform canvas, string name) where T : UIPopup
    {
        var group = Node(name, canvas, typeof(RectTransform), typeof(EscapeHandler)).AddComponent<CanvasGroup>();
        // Alpha 0 makes Visible skip the popup and the two false flags make Clickable refuse its
        // buttons, until they are raised.
        group.alpha = 0;
        group.interactable = group.blocksRaycasts = false;
        var popup = group.gameObject.AddComponent<T>();
        popup.soundShow = Sound(popup.transform, "ShowSound", AudioComponent.AudioType.SFX);
        popup.soundHide = Sound(popup.transform, "HideSound", AudioComponent.AudioType.SFX);
        return popup;
    }

    /// <summary>
    /// Substring(6) drops the leading "Button", so ButtonMusic gets labels "Music: on" and "Music:
    /// off"; a name shorter than six characters would throw.
    /// </summary>
    private static void AudioButton(Transform parent, string name, AudioComponent.AudioType type)
    {
        var button = Node(name, parent, typeof(Button), typeof(Image)).AddComponent<AudioSettingsButton>();
        button.audioType = type;
        button.targetImage = button.GetComponent<Image>();
        button.labelOn = Label(button.transform, "On", name.Substring(6) + ": on");
        button.labelOff = Label(button.transform, "Off", name.Substring(6) + ": off");
        button.GetComponent<Button>().onClick.AddListener(button.OnClick);
    }

    /// <summary>
    /// Every sound gets its own AudioSource node with a clip of nonzero sample count, wrapped by an
    /// AudioComponent of the given type.
    /// </summary>
    private static AudioComponent Sound(Transform parent, string name, AudioComponent.AudioType type)
    {
        var source = Node(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
        source.clip = new AudioClip { samples = 4410 };
        var sound = source.gameObject.AddComponent<AudioComponent>();
        sound.source = source;
        sound.type = type;
        return sound;
    }

    /// <summary>
    /// One button for each method of the target, named after it and calling it.
    /// </summary>
    private static GameObject[] Buttons(Component target, params string[] methods) => methods
        .Select(m => Button(target.transform, m, (UnityAction) Delegate.CreateDelegate(typeof(UnityAction), target, m))).ToArray();

    /// <summary>
    /// A null onClick leaves the button without a listener, as for the dialog's buttons.
    /// </summary>
    private static GameObject Button(Transform parent, string name, UnityAction onClick)
    {
        var button = Node(name, parent, typeof(Button));
        if (onClick != null)
            button.GetComponent<Button>().onClick.AddListener(onClick);
        return button;
    }

    private static GameObject Label(Transform parent, string name, string text)
    {
        var label = Node(name, parent, typeof(Text));
        label.GetComponent<Text>().text = text;
        return label;
    }

    #endregion

    #region World and assets

    /// <summary>
    /// The world hangs under the scene root, outside the canvas; camera, background, ball and
    /// game-over zone share the Dynamic group, while the platforms' grid and colliders sit under
    /// Static.
    /// </summary>
    private static WorldDispatcher World(Transform root, RectTransform canvas)
    {
        var world = Node("World", root).AddComponent<WorldDispatcher>();
        world.refCanvasRect = canvas;
        world.dynamicGroup = Node("Dynamic", world.transform).transform;
        world.gameCamera = Node("Camera", world.dynamicGroup).AddComponent<Camera>();
        world.gameCamera.orthographicSize = 5;
        world.gameCamera.aspect = 9 / 16f;
        // Size 5 at y 5 shows world y from 0 to 10 and, with aspect 9/16, x from -2.8125 to
        // 2.8125; z -10 puts the camera in front of the z 0 plane.
        world.gameCamera.transform.position = new Vector3(0, 5, -10);
        world.background = Node("Background", world.dynamicGroup).transform;
        world.staticGroup = Node("Static", world.transform).transform;
        world.obstaclesGroup = Node("Obstacles", world.transform).transform;
        world.coinsGroup = Node("Coins", world.transform).transform;
        // These loads find the prefabs registered by AddAssets, which Build runs first.
        world.coinPrefab = Resources.Load<GameObject>("Prefabs/Coin");
        world.coinPlatformYOffset = 0.5f;
        world.landscapePrefabs = new[] { Resources.Load<GameObject>("Prefabs/Landscape") };

        var platforms = world.platformManager = Node("Platforms", world.transform).AddComponent<PlatformManager>();
        platforms.grid = Node("Grid", world.staticGroup).AddComponent<Grid>();
        // The tilemap is a child of the grid, since a Unity Tilemap takes its layout from a Grid
        // on its parent.
        platforms.tilemap = Node("Tilemap", platforms.grid.transform).AddComponent<Tilemap>();
        platforms.colliders = Node("Colliders", world.staticGroup).transform;
        platforms.platformLengthMin = 0.5f;
        platforms.platformLengthMax = 0.8f;

        var ball = world.ball = Node("Ball", world.dynamicGroup, typeof(Rigidbody2D), typeof(BallTrigger)).AddComponent<BallController>();
        ball.gravity = 6;
        // Radius 0.25 with offset 0.25 puts the circle's bottom exactly at the ball's position
        // (0.25 − 0.25 = 0) and its top at 0.5.
        var circle = ball.gameObject.AddComponent<CircleCollider2D>();
        circle.radius = 0.25f;
        circle.offset = new Vector2(0, 0.25f);

        var music = world.gameMusic = Node("Music", world.transform, typeof(AudioSource)).AddComponent<GameMusic>();
        music.musicSource = music.GetComponent<AudioSource>();
        music.beatsInUnityMeter = 1;

        // A 40-wide, 1-tall box tagged GameOver at local y 1.8 in the Dynamic group, so it spans
        // world y 1.3 to 2.3 while that group stays at the origin.
        var gameOver = Node("GameOverZone", world.dynamicGroup).AddComponent<BoxCollider2D>();
        gameOver.tag = "GameOver";
        gameOver.transform.localPosition = new Vector3(0, 1.8f);
        gameOver.size = new Vector2(40, 1);
        return world;
    }

    /// <summary>
    /// The prefabs and art that the level data and the world name; art is blank.
    /// </summary>
    private static void AddAssets()
    {
        // Three blank tiles registered under Tiles/Left, Tiles/Middle and Tiles/Right.
        foreach (var side in new[] { "Left", "Middle", "Right" })
            Resources.Add("Tiles/" + side, ScriptableObject.CreateInstance<Tile>());

        // The coin prefab is only a 0.2-radius circle collider tagged Coin.
        var coin = Prefab<CircleCollider2D>("Prefabs/Coin");
        coin.tag = "Coin";
        coin.radius = 0.2f;

        var landscape = Prefab<LandscapeView>("Prefabs/Landscape");
        landscape.sprites = new List<LandscapeView.LandscapeSprite> {
            LandscapeSprite(landscape, "Ground", SpriteDrawMode.Tiled, 0, 1),
            LandscapeSprite(landscape, "Hill", SpriteDrawMode.Simple, 3, 0.5f)
        };
        var particles = new LandscapeView.LandscapeParticleSystem {
            system = Node("Dust", landscape.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            needScreenShapeX = true, needScreenPosRight = true
        };
        SetSpeedRate(particles, 1);
        landscape.particleSystems = new List<LandscapeView.LandscapeParticleSystem> { particles };

        var staticSpikes = Prefab<StaticSpikesObstacle>("Prefabs/Obstacles/StaticSpikes");
        // Hitbox takes width, height, then y and x offsets: 0.2 × 0.3 raised by 0.15 spans y 0 to
        // 0.3, so the spikes sit on the prefab's origin.
        Hitbox(staticSpikes.transform, "Obstacle", 0.2f, 0.3f, 0.15f);

        var spikeLeft = Prefab<AppearingSpikeLeftObstacle>("Prefabs/Obstacles/AppearingSpikeLeft");
        spikeLeft.movingPart = Node("Spike", spikeLeft.transform).transform;
        spikeLeft.collider = Hitbox(spikeLeft.movingPart, "Obstacle", 0.2f, 0.3f, 0.15f);
        // The trigger strip is 0.1 wide and 4 tall, shifted 1.5 left, so it covers x -1.55 to
        // -1.45 and y -2 to 2, tagged ObstacleTrigger rather than Obstacle.
        Hitbox(spikeLeft.transform, "ObstacleTrigger", 0.1f, 4, 0, -1.5f);
        (spikeLeft.yHidden, spikeLeft.yOut, spikeLeft.period, spikeLeft.switchTime) = (-0.3f, 0, 0.5f, 0.1f);

        var spikeRight = Prefab<AppearingSpikeRightObstacle>("Prefabs/Obstacles/AppearingSpikeRight");
        spikeRight.movingPart = Node("Spike", spikeRight.transform).transform;
        spikeRight.collider = Hitbox(spikeRight.movingPart, "Obstacle", 0.2f, 0.3f, 0.15f);
        // Same layout as the left spike, the trigger still shifted 1.5 to the left.
        Hitbox(spikeRight.transform, "ObstacleTrigger", 0.1f, 4, 0, -1.5f);
        (spikeRight.yHidden, spikeRight.yOut, spikeRight.period, spikeRight.switchTime) = (-0.3f, 0, 0.5f, 0.1f);

        var axe = Prefab<AxeObstacle>("Prefabs/Obstacles/Axe");
        axe.axeTr = Node("Blade", axe.transform).transform;
        Hitbox(axe.axeTr, "Obstacle", 0.3f, 0.3f);
        (axe.swingAngle, axe.swingTime) = (45, 0.5f);

        var chainedCogwheel = Prefab<ChainedCogwheelObstacle>("Prefabs/Obstacles/ChainedCogwheel");
        chainedCogwheel.rotatingPart = Node("Cog", chainedCogwheel.transform).transform;
        Hitbox(chainedCogwheel.rotatingPart, "Obstacle", 0.5f, 0.5f);
        (chainedCogwheel.platformLength, chainedCogwheel.platrofmHeight, chainedCogwheel.rotationSpeed) = (0.6f, 4.5f, 180);

        var chainedSpikes = Prefab<ChainedSpikesObstacle>("Prefabs/Obstacles/ChainedSpikes");
        // The spikes hang down: 1.5 tall with offset -0.75 spans y -1.5 to 0 below their node,
        // which has its own Rigidbody2D.
        Hitbox(Node("Spikes", chainedSpikes.transform, typeof(Rigidbody2D)).transform, "Obstacle", 0.3f, 1.5f, -0.75f);

        var cogwheelAbove = Prefab<CogwheelAboveObstacle>("Prefabs/Obstacles/CogwheelAbove");
        cogwheelAbove.rotatingPart = Node("Cog", cogwheelAbove.transform).transform;
        Hitbox(cogwheelAbove.rotatingPart, "Obstacle", 0.8f, 0.8f);
        cogwheelAbove.rotationSpeed = 180;

        var cogwheelFiller = Prefab<CogwheelFillerObstacle>("Prefabs/Obstacles/CogwheelFiller");
        cogwheelFiller.rotatingPart = Node("Cog", cogwheelFiller.transform).transform;
        Hitbox(cogwheelFiller.rotatingPart, "Obstacle", 0.4f, 0.4f);
        (cogwheelFiller.minInterval, cogwheelFiller.maxInterval, cogwheelFiller.rotationSpeed) = (0.5f, 0.8f, 180);

        var laser = Prefab<LaserRayObstacle>("Prefabs/Obstacles/LaserRay");
        laser.laserSprite = laser.gameObject.AddComponent<SpriteRenderer>();
        // 0.1 wide, 6 tall, offset 3: the ray spans y 0 to 6 above the prefab's origin.
        laser.laserCollider = Hitbox(laser.transform, "Obstacle", 0.1f, 6, 3);
        laser.triggerTr = Node("Trigger", laser.transform).transform;
        // The trigger spans y 0 to 0.5, at the foot of the ray.
        Hitbox(laser.triggerTr, "ObstacleTrigger", 0.1f, 0.5f, 0.25f);
        laser.stateOn = Node("On", laser.transform);
        laser.stateOff = Node("Off", laser.transform);
        // Off starts inactive, so a fresh laser shows its On state.
        laser.stateOff.SetActive(false);
        laser.fadeTime = 0.2f;

        Hitbox(Prefab<WebAboveObstacle>("Prefabs/Obstacles/WebAbove").transform, "Obstacle", 0.6f, 0.6f);

        var webFiller = Prefab<WebFillerObstacle>("Prefabs/Obstacles/WebFiller");
        Hitbox(webFiller.transform, "Obstacle", 0.4f, 0.4f);
        (webFiller.minInterval, webFiller.maxInterval) = (0.5f, 0.8f);
    }

    /// <summary>
    /// Registers the new object under its full path, names it by the last segment
    /// (Prefabs/Obstacles/Axe becomes Axe) and returns the added component for setup.
    /// </summary>
    private static T Prefab<T>(string path) where T : Component
    {
        var prefab = new GameObject(path.Split('/').Last());
        Resources.Add(path, prefab);
        return prefab.AddComponent<T>();
    }

    /// <summary>
    /// The node is named after its tag; the y offset comes before the x offset.
    /// </summary>
    private static BoxCollider2D Hitbox(Transform parent, string tag, float width, float height, float offsetY = 0, float offsetX = 0)
    {
        var box = Node(tag, parent).AddComponent<BoxCollider2D>();
        box.tag = tag;
        box.size = new Vector2(width, height);
        box.offset = new Vector2(offsetX, offsetY);
        return box;
    }

    private static LandscapeView.LandscapeSprite LandscapeSprite(LandscapeView view, string name, SpriteDrawMode mode, float intervalX, float speedRate)
    {
        var renderer = Node(name, view.transform).AddComponent<SpriteRenderer>();
        renderer.drawMode = mode;
        // A tiled sprite is drawn 9 units wide, a simple one 1: Ground gets 9, Hill 1.
        renderer.size = new Vector2(mode == SpriteDrawMode.Tiled ? 9 : 1, 1);
        var sprite = new LandscapeView.LandscapeSprite { renderer = renderer, intervalX = intervalX };
        SetSpeedRate(sprite, speedRate);
        return sprite;
    }

    /// <summary>
    /// An inspector-only field.
    /// </summary>
    private static void SetSpeedRate(LandscapeView.LandscapeElement element, float speedRate) =>
        typeof(LandscapeView.LandscapeElement).GetField("speedRate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(element, speedRate);

    /// <summary>
    /// The listed components are added by the GameObject constructor; SetParent with
    /// worldPositionStays false keeps the local position at zero, so every node starts at its
    /// parent's origin.
    /// </summary>
    private static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var node = new GameObject(name, components);
        node.transform.SetParent(parent, false);
        return node;
    }

    /// <summary>
    /// Looks only at direct children and takes the first with that name; none makes First throw.
    /// </summary>
    private static GameObject Find(Transform parent, string name) =>
        parent.Cast<Transform>().First(t => t.name == name).gameObject;

    #endregion
}
