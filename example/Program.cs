// The start: does the host's part for the game's scripts, as Unity's player and the scenes would.
// It creates the game's assets once, builds each scene when it loads, and turns each typed command
// into the click or the seed flight that a scene object makes in the game, then runs one frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Layer number given to the walls; the Level's Grid gets unwalkableMask 1 &lt;&lt; 8 = 256
    /// from it, so nodes are blocked only by colliders on this layer.
    /// </summary>
    const int WallLayer = 8;
    /// <summary>
    /// Start point of every seed flight; Fire interpolates from here to the typed target.
    /// </summary>
    static readonly Vector3 _launcher = new Vector3(0, -9, 0);

    // The game's assets.
    public static VoidEventChannelSO SeedFired, WallHit, SeedTypeChanged, OutOfAmmo, RootCoverageAdded, LevelCompleted, LevelFailed;
    public static BoolEventChannelSO SeedFlightStatusChanged;
    /// <summary>
    /// For example, the second level gives one seed of each type and asks for 80 percent of a
    /// coverage maximum of 768.
    /// </summary>
    static List<LevelDataSO> _levels;

    // The loaded scene's objects.
    public static int Scene;
    /// <summary>
    /// Holds the play button in scene 0 and the basic seed button in a level, so hover and leave
    /// act on the loaded scene's pulser.
    /// </summary>
    public static ButtonPulser Button;
    public static AmmoDisplay Ammo;
    static TextMeshProUGUI[] _ammoTexts;
    static TextMeshProUGUI _scoreText;
    static Image _scoreBar;
    static Camera _camera;

    /// <summary>
    /// Prints the state after start-up, then one state per input line; ReadLine gives null at end
    /// of input, which ends the loop.
    /// </summary>
    public static void Main()
    {
        Start();
        Console.WriteLine(State());
        for (string line; (line = Console.ReadLine()) != null;)
            Console.WriteLine(Do(line));
    }

    /// <summary>
    /// Engine.Reset comes first, so Start can run again with no objects, routines or sceneLoaded
    /// handlers left from an earlier run. The channels and levels made here are shared by every
    /// scene built afterwards.
    /// </summary>
    public static void Start()
    {
        // Keeps number formatting in State and in the game's texts independent of the machine's
        // locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        SeedFired = new VoidEventChannelSO();
        WallHit = new VoidEventChannelSO();
        SeedTypeChanged = new VoidEventChannelSO();
        OutOfAmmo = new VoidEventChannelSO();
        RootCoverageAdded = new VoidEventChannelSO();
        LevelCompleted = new VoidEventChannelSO();
        LevelFailed = new VoidEventChannelSO();
        SeedFlightStatusChanged = new BoolEventChannelSO();
        _levels = new List<LevelDataSO> { Level(1, 1, 0, 60, 768), Level(1, 1, 1, 80, 768), Level(1, 0, 1, 90, 768) };
        // The handler must be added before LoadScene, because the queued load runs inside the next
        // Frame and calls it there.
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.buildIndex);
        SceneManager.LoadScene(0);
        // LoadScene only queues the load; this frame performs it, so scene 0's objects exist when
        // Start returns.
        Engine.Frame();
    }

    static LevelDataSO Level(int basic, int bouncy, int mighty, float percentRequired, float coverageMax) =>
        Fill(new LevelDataSO(), "_basicSeedCount", basic, "_bouncySeedCount", bouncy, "_mightySeedCount", mighty,
            "_rootCoveragePercentRequired", percentRequired, "_rootCoverageMax", coverageMax);

    /// <summary>
    /// Runs from the sceneLoaded handler, after the previous scene's non-persistent objects are
    /// destroyed. Index 0 builds the manager objects and the play button and returns; every other
    /// index builds the same level.
    /// </summary>
    static void Build(int scene)
    {
        Scene = scene;
        if (scene == 0)
        {
            Make("VariableHolder", go => go.AddComponent<VariableHolder>());
            Make("AudioManager", go => Add<AudioManager>(go, "mainMixer", new AudioMixer(),
                "masterAudioMixerGroup", new AudioMixerGroup(), "userSettingsAudioMixerGroup", new AudioMixerGroup()));
            Make("GameManager", go =>
            {
                var canvas = go.AddComponent<CanvasGroup>();
                // The announcement starts hidden; State prints this alpha.
                canvas.alpha = 0;
                return Add<GameManager>(go, "cursor", new Texture2D(), "_levels", _levels, "_announcmentCanvas", canvas,
                    "_announcmentText", go.AddComponent<TextMeshProUGUI>(), "_rootCoverageAddedEvent", RootCoverageAdded,
                    "_levelCompletedEvent", LevelCompleted, "_levelFailedEvent", LevelFailed);
            });
            Button = Make("PlayButton", go => Add<ButtonPulser>(go, "_targetTransform", go.transform, "_targetScale", 1.2f));
            return;
        }
        _camera = Make("Main Camera", go =>
        {
            go.transform.position = new Vector3(0, 0, -10);
            Add<CameraLogic>(go, "_seedFiredEvent", SeedFired, "_wallHitEvent", WallHit);
            return go.AddComponent<Camera>();
        });
        Button = Make("BasicButton", go => Add<ButtonPulser>(go, "_targetTransform", go.transform, "_targetScale", 1.2f));
        // These two are empty named objects; only the basic button has a pulser.
        Make("BouncyButton", go => go);
        Make("MightyButton", go => go);
        // Kept so State can print the three ammo texts in basic, bouncy, mighty order.
        _ammoTexts = new TextMeshProUGUI[3];
        // The three seed objects are left inactive, so they take no part in tag lookups, physics
        // or frames; AmmoDisplay only gets them as references.
        Ammo = Make("AmmoDisplay", go => Add<AmmoDisplay>(go,
            "_basicSeedTextBox", _ammoTexts[0] = go.AddComponent<TextMeshProUGUI>(),
            "_bouncySeedTextBox", _ammoTexts[1] = go.AddComponent<TextMeshProUGUI>(),
            "_mightySeedTextBox", _ammoTexts[2] = go.AddComponent<TextMeshProUGUI>(),
            "_basicSeed", Inactive("Basic"), "_bouncySeed", Inactive("Bouncy"), "_mightySeed", Inactive("Mighty"),
            "_seedFiredEvent", SeedFired, "_seedFlightStatusChanged", SeedFlightStatusChanged,
            "_seedTypeChangedEvent", SeedTypeChanged, "_outOfAmmoEvent", OutOfAmmo));
        Make("ScoreDisplay", go => Add<ScoreDisplay>(go, "_scoreBar", _scoreBar = go.AddComponent<Image>(),
            "_scoreText", _scoreText = go.AddComponent<TextMeshProUGUI>(), "_rootCoverageAddedEvent", RootCoverageAdded));
        // The level: walls across the middle with a gap at the bottom, on a 40 x 20 grid around them.
        Make("Walls", go =>
        {
            go.layer = WallLayer;
            // The Walls object stays at the origin, so this box is centred at (0, 2), 2 wide and
            // 16 tall: it spans x from -1 to 1 and y from -6 to 10.
            return Box<TilemapCollider2D>(go, new Vector2(0, 2), new Vector2(2, 16));
        });
        // Level must be made after Walls, because GridPathFinder decides walkability in its Awake,
        // which runs when Make activates this object.
        Make("Level", go =>
        {
            // This gives 40 x 20 nodes of 1 unit from corner (-20, -10). The wall blocks the two
            // middle columns, with centres x = -0.5 and 0.5, from centre y = -5.5 up. The four
            // rows below stay open as the gap.
            Add<Grid>(go, "unwalkableMask", new LayerMask { value = 1 << WallLayer }, "gridWorldSize", new Vector2(40, 20), "nodeRadius", 0.5f);
            return Add<GridPathFinder>(go, "_wallHitEvent", WallHit);
        });
    }

    /// <summary>
    /// A known command is followed by exactly one frame, even after a game exception, and returns
    /// the new state. An unknown command or a bad number returns a message and runs no frame.
    /// </summary>
    public static string Do(string line)
    {
        // A blank line gives no words, so FirstOrDefault is null and the line falls to unknown
        // command.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "play": GameManager.instance.PlayButton(); break;
                case "hover": Button.OnPointerEnter(); break;
                case "leave": Button.OnPointerExit(); break;
                case "basic": Ammo.SetSeedTypeToNormal(); break;
                case "bouncy": Ammo.SetSeedTypeToBouncy(); break;
                case "mighty": Ammo.SetSeedTypeToMighty(); break;
                // "fire x y" flies a seed to the world point (x, y). "wait s" runs round(s / 0.02)
                // frames; for example, wait 1 runs 50.
                case "fire": Fire(Number(words, 1), Number(words, 2)); break;
                case "wait": Engine.Run(Number(words, 1)); break;
                default: return "unknown command: " + line;
            }
        }
        catch (FormatException)
        {
            // Every FormatException lands here, including one thrown by the game's own code.
            return "missing or bad number: " + line;
        }
        catch (Exception e)
        {
            // As Unity's player does, an exception in the game's code is logged and the game goes on.
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
        }
        // Runs after a game exception too, so the game goes on as it would in the player.
        Engine.Frame();
        return State();
    }

    /// <summary>
    /// A missing word parses an empty string, which throws FormatException; "fire 3" with no y
    /// therefore reports a bad number.
    /// </summary>
    static float Number(string[] words, int index) =>
        float.Parse(index < words.Length ? words[index] : "", CultureInfo.InvariantCulture);

    /// <summary>What the launcher and the seed do: the seed flies to (x, y) over one second and lands.</summary>
    static void Fire(float x, float y)
    {
        // The seed is named after the object in VariableHolder.CurrentlySelectedSeedType, or
        // "Seed" when that is null.
        var seed = Make(VariableHolder.instance.CurrentlySelectedSeedType?.name ?? "Seed", go =>
        {
            // GridPathFinder finds the landed seed by this tag.
            go.tag = "Seed";
            go.transform.position = _launcher;
            // A 0.5 x 0.5 solid body, plus four small trigger sensors 0.35 from the centre on each
            // side for collisionChecker.
            Box<BoxCollider2D>(go, new Vector2(0, 0), new Vector2(0.5f, 0.5f));
            var sensor = new Vector2(0.2f, 0.2f);
            return Add<collisionChecker>(go, "_up", Box<BoxCollider2D>(go, new Vector2(0, 0.35f), sensor, true),
                "_down", Box<BoxCollider2D>(go, new Vector2(0, -0.35f), sensor, true),
                "_left", Box<BoxCollider2D>(go, new Vector2(-0.35f, 0), sensor, true),
                "_right", Box<BoxCollider2D>(go, new Vector2(0.35f, 0), sensor, true)).gameObject;
        });
        // The order is flight on and fired; then, after 50 frames (one second at 0.02 s), flight
        // off and wall hit.
        SeedFlightStatusChanged.RaiseEvent(true);
        SeedFired.RaiseEvent();
        for (int frame = 1; frame <= 50; frame++)
        {
            // Frame 50 gives t = 1, so the seed rests exactly on the target. For example, "fire 0
            // 1" puts it at (0, -8.8) after frame 1.
            seed.transform.position = Vector3.Lerp(_launcher, new Vector3(x, y, 0), frame / 50f);
            Engine.Frame();
        }
        SeedFlightStatusChanged.RaiseEvent(false);
        // This must be raised while the seed still exists, because the path finder reads its
        // position through FindWithTag("Seed").
        WallHit.RaiseEvent();
        // Destroyed at once, so a later flight's tag lookup cannot find this seed.
        Object.DestroyImmediate(seed);
    }

    /// <summary>
    /// Builds one line of fields joined by " | ". The ammo, score and camera objects are first set
    /// by a level build, so they are read only when Scene is above 0.
    /// </summary>
    public static string State()
    {
        var manager = GameManager.instance;
        var parts = new List<string> { $"scene {Scene}",
            $"announcement \"{manager.GetComponent<TextMeshProUGUI>().text}\" {manager.GetComponent<CanvasGroup>().alpha:0.00}" };
        if (Scene > 0)
        {
            parts.Add("ammo " + string.Join(" ", _ammoTexts.Select(text => text.text)));
            parts.Add($"score \"{_scoreText.text}\" {_scoreBar.fillAmount:0.00}");
            parts.Add($"camera {_camera.orthographicSize:0.00} {_camera.transform.position}");
        }
        parts.Add($"button {Button.transform.localScale.x:0.00}");
        // Lists the names of the AudioManager songs whose source is flagged playing, in the songs'
        // order.
        parts.Add("playing " + string.Join(" ", AudioManager.instance.songs.Where(s => s.source.isPlaying).Select(s => s.name)));
        // Newlines inside texts are escaped, so each state stays on one output line.
        return string.Join(" | ", parts).Replace("\n", "\\n");
    }

    const BindingFlags SerializedFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Fills serialized fields by name, as a scene or an asset file does.</summary>
    static T Fill<T>(T target, params object[] fields)
    {
        // Takes name-value pairs looked up on T. An unknown name makes GetField return null and
        // SetValue throw. An odd count throws IndexOutOfRangeException.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], SerializedFields).SetValue(target, fields[i + 1]);
        return target;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component, new() => Fill(go.AddComponent<T>(), fields);

    /// <summary>
    /// Here the object is still inactive inside Make, so these values are set before the collider's
    /// object takes part in physics.
    /// </summary>
    static T Box<T>(GameObject go, Vector2 offset, Vector2 size, bool isTrigger = false) where T : Collider2D, new()
    {
        var box = go.AddComponent<T>();
        box.offset = offset;
        box.size = size;
        box.isTrigger = isTrigger;
        return box;
    }

    /// <summary>
    /// An inactive object is left out of FindWithTag, FindObjectOfType, physics contacts and frame
    /// messages.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Builds an object inactive, fills it, then activates it, as a scene load does.</summary>
    static T Make<T>(string name, Func<GameObject, T> build)
    {
        // Awake and OnEnable run only on activation, after build has filled every field. For
        // example, GridPathFinder subscribes to _wallHitEvent in OnEnable and would find it null
        // if the object were active when the component was added.
        var go = Inactive(name);
        T made = build(go);
        go.SetActive(true);
        return made;
    }
}
