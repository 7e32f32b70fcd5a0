/*
 * Checks the tutorial hints and the scripted tutorial warden by building scenes through Host.
 * Player builds a player with a tutorial controller, a head camera and the hint text, and Hints
 * fills the English and Danish strings. Zone makes unit trigger boxes. Enter moves an object and
 * steps two frames so triggers can react before the asserts. The tests cover zone hints and their
 * fades, hints shown while looking at an object, finishing the tutorial, the level-one hiding
 * minigame hints, the warden's spawn, run and alarm, and triggers that ignore anything but the
 * player.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : HidingSceneTest
{
    /// <summary>The player with its tutorial controller on a floor, the main camera on its head, the hint text.</summary>
    internal static GameObject Player(bool english)
    {
        // An object named EnglishFlag selects English. The tests built with Player(false) expect
        // the Danish strings.
        if (english) new GameObject("EnglishFlag");
        // A 1-thick floor centred at y −0.5 puts its top at y 0, on the layer named Ground.
        GameObject floor = new GameObject("Floor") { layer = LayerMask.NameToLayer("Ground") };
        floor.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        floor.transform.position = new Vector3(0, -0.5f, 0);
        new GameObject("TutorialText").AddComponent<GUIText>();
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<CharacterController>();
        player.AddComponent<InputController>();
        new GameObject("State").AddComponent<PlayerState>().transform.parent = player.transform;
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<BlurEffect>().enabled = false;
        camera.transform.parent = player.transform;
        // The camera is 1.5 above the player's origin, the same height as the centre of the
        // looked-at door below.
        camera.transform.localPosition = new Vector3(0, 1.5f, 0);
        Hints(player.AddComponent<TutorialController>());
        return player;
    }

    /// <summary>The hints in both languages, set before the controller wakes.</summary>
    static void Hints(TutorialController tutorial)
    {
        // Every test shares these timings, and the StepUntil limits below depend on them.
        tutorial.fadeInSpeed = tutorial.fadeOutSpeed = 2f;
        tutorial.displayTime = 1f;
        tutorial.Menu = "Esc opens the menu"; tutorial.Menu_danish = "Esc åbner menuen";
        tutorial.Sneak = "Hold Ctrl to sneak"; tutorial.Sneak_danish = "Hold Ctrl for at snige";
        tutorial.SneakHint = "Sneaking is quiet"; tutorial.SneakHint_danish = "Det er stille at snige";
        tutorial.LockDoor = "It is locked"; tutorial.LockDoor_danish = "Den er låst";
        tutorial.Out = "Find a way out"; tutorial.Out_danish = "Find en vej ud";
        tutorial.Standing = "Hold Space to keep balance"; tutorial.Standing_danish = "Hold Mellemrum for at holde balancen";
        tutorial.ExitMinigame = "Press E to get out"; tutorial.ExitMinigame_danish = "Tryk E for at komme ud";
    }

    static GameObject Zone(string name, Vector3 at)
    {
        GameObject zone = new GameObject(name);
        zone.transform.position = at;
        // A default BoxCollider is a unit cube centred on at, made a trigger.
        zone.AddComponent<BoxCollider>().isTrigger = true;
        return zone;
    }

    /// <summary>
    /// The text is looked up by name on each access, so it also finds the new TutorialText after
    /// Host.Reset and a scene load.
    /// </summary>
    static GUIText Text { get { return GameObject.Find("TutorialText").GetComponent<GUIText>(); } }

    static void Enter(GameObject who, Vector3 at) { who.transform.position = at; Host.Step(2); }

    [Fact]
    public void ZoneHintFadesInAndOutInTheChosenLanguage()
    {
        GameObject player = null, zone = null;
        Host.Build(() => { player = Player(false); zone = Zone("Sneak Trigger", new Vector3(0, 0, 10)); zone.AddComponent<TutorialTrigger>(); });
        Host.Step(1);
        // The first hint shown at start is the menu hint, here in Danish.
        Assert.Equal("Esc åbner menuen", Text.text);
        Enter(player, zone.transform.position);
        Assert.Equal("Hold Ctrl for at snige", Text.text);
        // A zone hint deactivates its trigger once used.
        Assert.False(zone.activeSelf);
        // The alpha is expected to rise past 1 and then fall below 0, within 100 and 200 steps.
        Assert.True(Host.StepUntil(() => Text.material.color.a > 1f, 100));
        Assert.True(Host.StepUntil(() => Text.material.color.a < 0f, 200));
        // Pressing Sneak after the sneak hint brings up the follow-up hint.
        Host.SetButton("Sneak", true);
        Host.Step(1);
        Assert.Equal("Det er stille at snige", Text.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LookingAtATutorialObjectShowsItsHintWhileLooking()
    {
        GameObject door = null;
        Host.Build(() =>
        {
            GameObject player = Player(true);
            player.AddComponent<PlayerInteracter>();
            player.AddComponent<TutorialInteractor>();
            door = new GameObject("Lock Door Trigger") { layer = LayerMask.NameToLayer("Tutorial") };
            door.AddComponent<BoxCollider>().size = new Vector3(1, 4, 1);
            // The door is straight ahead of the camera at height 1.5 and 1.5 away, and 4 tall, on
            // the layer named Tutorial.
            door.transform.position = new Vector3(0, 1.5f, 1.5f);
        });
        Host.Step(2);
        Assert.Equal("It is locked", Text.text);
        Assert.True(Host.StepUntil(() => Text.material.color.a > 1f, 100));
        // Unlike zone triggers, the looked-at object stays active.
        Assert.True(door.activeSelf);
    }

    [Fact]
    public void CompletingTheTutorialShowsTheLastHintAndEndsIt()
    {
        GameObject player = null, end = null;
        Host.Build(() => { player = Player(true); end = Zone("Tutorial Complete", new Vector3(0, 0, 10)); end.AddComponent<TutorialCompleteTrigger>(); });
        Host.Step(1);
        Enter(player, end.transform.position);
        // Reaching the end sets the flag and disables the controller, but the last hint still
        // fades in.
        Assert.True(end.GetComponent<TutorialCompleteTrigger>().tutorialComplete);
        Assert.Equal("Find a way out", Text.text);
        Assert.False(player.GetComponent<TutorialController>().enabled);
        Assert.True(Host.StepUntil(() => Text.material.color.a > 1f, 100));
    }

    [Fact]
    public void InLevelOneHidingStartsTheGameWithItsHintThenTheExitHint()
    {
        // Level 1 made of the hiding scene: GameState turns the minigame tutorial on when it loads.
        Host.Reset();
        // After the reset no EnglishFlag exists, so the scene's hints come out in Danish.
        Host.RegisterScene("level1_zone1", () =>
        {
            new GameObject("TutorialText").AddComponent<GUIText>();
            Objects(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
            Hints(player.GetComponent<TutorialController>());
        });
        Host.LoadScene("level1_zone1");
        Host.Step(1);
        Press("Interact");
        // The first Interact hides the player, and the balance hint is expected within 600 steps.
        Assert.True(Host.StepUntil(() => Text.text == "Hold Mellemrum for at holde balancen", 600));
        Assert.True(hide.hidden);
        Assert.True(Host.StepUntil(() => Text.material.color.a > 1f, 300));
        Assert.True(GameObject.Find("Balance_component").activeSelf);
        // A second Interact while balancing keeps the player hidden.
        Press("Interact");
        Assert.True(hide.hidden);
        Assert.True(Host.StepUntil(() => Text.material.color.a < 0f, 300));
        // Once the balance hint fades, the exit hint follows. The third Interact then leaves the
        // hiding spot.
        Assert.True(Host.StepUntil(() => Text.text == "Tryk E for at komme ud", 400));
        Assert.True(Host.StepUntil(() => Text.material.color.a > 1f, 300));
        Press("Interact");
        Assert.True(Host.StepUntil(() => !hide.hidden && !hide.isMoving, 600));
        Assert.Empty(Host.Errors);
    }

    /// <summary>The tutorial warden prefab: the parts SpawnWarden and SpawnWardenRun switch, a run state on its model.</summary>
    static GameObject WardenPrefab()
    {
        GameObject warden = new GameObject("Warden") { tag = "Warden" };
        warden.AddComponent<CharacterController>();
        GameObject model = new GameObject("Model");
        model.transform.parent = warden.transform;
        // The clip is added under its own name so the test can read its weight through the
        // Animation indexer.
        model.AddComponent<Animation>().AddClip(new AnimationClip { name = "WardenRun2_copy" }, "WardenRun2_copy");
        // AIGoto starts disabled; the run is expected to enable it.
        warden.AddComponent<AIGoto>().enabled = false;
        warden.AddComponent<AIPatrol>();
        warden.AddComponent<OpenDoorInspector>();
        warden.AddComponent<WardenVision>().eyes = model.transform;
        warden.AddComponent<WardenHearing>();
        warden.AddComponent<BehaviorRunner>();
        // Registering the warden under this resource path lets it be loaded by path, and
        // spawn.warden also points to it.
        Host.RegisterResource("_Prefabs/Warden", warden);
        return warden;
    }

    /// <summary>The spawn zone, the run zone behind it with the alarm's PanicMode, and the zone that removes the warden.</summary>
    static GameObject WardenLevel(out SpawnWarden spawn, out SpawnWardenRun run)
    {
        GameObject player = Player(true);
        new GameObject("Visibility Target").transform.parent = player.transform;
        new GameObject("Global AI Movement Parameters").AddComponent<GlobalAIMovementParameters>();
        new GameObject("Global AI Hearing Parameters").AddComponent<GlobalAIHearingParams>();
        AstarPath astar = new GameObject("Astar").AddComponent<AstarPath>();
        // The grid is centred at (5,0,15) and is 30 across, so it spans x −10..20 and z 0..30.
        // That covers the spawn point (0,1,20) and the run end (10,1,20).
        astar.center = new Vector3(5, 0, 15);
        astar.width = astar.depth = 30;
        new GameObject("_GameState").AddComponent<GameState>();
        Camera.main.gameObject.AddComponent<Vignetting>();
        GameObject tester = new GameObject("Effect tester");
        tester.AddComponent<SphereCollider>().radius = 8f;
        tester.AddComponent<AudioSource>();
        // AudioClip.Create with 44100 mono samples at 44100 Hz makes a one-second clip named
        // PanicStart.
        tester.AddComponent<PanicMode>().panicStartSound = AudioClip.Create("PanicStart", 44100, 1, 44100, false, false);
        new GameObject("StartSound").AddComponent<AudioSource>();
        new GameObject("EndSound").AddComponent<AudioSource>();

        // The spawn zone at z 5 and the run zone at z 10 lie ahead of the player's start at the
        // origin.
        spawn = Zone("Spawn Warden", new Vector3(0, 0, 5)).AddComponent<SpawnWarden>();
        spawn.warden = WardenPrefab();
        spawn.destination = new GameObject("Warden Start").transform;
        spawn.destination.position = new Vector3(0, 1, 20);
        run = Zone("Warden Run", new Vector3(0, 0, 10)).AddComponent<SpawnWardenRun>();
        run.wardenTrigger = spawn.gameObject;
        run.delay = 1f;
        run.destination = new GameObject("Run End").transform;
        run.destination.position = new Vector3(10, 1, 20);
        // The zone at the run's destination removes the warden when it arrives there.
        Zone("Warden Exit", run.destination.position).AddComponent<WardenDestroy>();
        return player;
    }

    [Fact]
    public void TutorialWardenSpawnsRunsWithTheAlarmAndIsRemoved()
    {
        GameObject player = null;
        SpawnWarden spawn = null;
        SpawnWardenRun run = null;
        Host.Build(() => player = WardenLevel(out spawn, out run));
        Host.Step(2);
        Enter(player, spawn.transform.position);
        GameObject warden = spawn.wardenInstance;
        // The spawned warden is placed at spawn.destination.
        Assert.Equal(new Vector3(0, 1, 20), warden.transform.position);
        // Patrol, door inspection and the behaviour runner are off, and targetReached is 0.5.
        Assert.False(warden.GetComponent<AIPatrol>().enabled || warden.GetComponent<OpenDoorInspector>().enabled || warden.GetComponent<BehaviorRunner>().enabled);
        Assert.Equal(0.5f, warden.GetComponent<AIGoto>().targetReached);
        Assert.False(spawn.gameObject.activeSelf);

        AudioSource alarm = GameObject.Find("Effect tester").audio;
        // Entering the run zone plays PanicStart; going back to the origin stops it.
        Enter(player, run.transform.position);
        Assert.True(alarm.isPlaying);
        Assert.Equal("PanicStart", alarm.clip.name);
        Enter(player, Vector3.zero);
        Assert.False(alarm.isPlaying);

        // Sixty steps later the run has begun: AIGoto is on, the speed state is running, and the
        // spawn and run zones are deactivated.
        Host.Step(60);
        Assert.True(warden.GetComponent<AIGoto>().enabled);
        Assert.Equal(AISpeed.State.running, warden.GetComponent<AISpeed>().MovementState);
        Assert.Equal(0f, warden.GetComponentInChildren<Animation>()["WardenRun2_copy"].weight);
        Assert.False(run.gameObject.activeSelf);
        // The destroyed-object check on warden is expected to pass within 500 steps.
        Assert.True(Host.StepUntil(() => !warden, 500));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TriggersIgnoreWhatIsNotThePlayer()
    {
        GameObject player = null, sneak = null;
        SpawnWarden spawn = null;
        SpawnWardenRun run = null;
        Host.Build(() => { player = WardenLevel(out spawn, out run); sneak = Zone("Sneak Trigger", new Vector3(5, 0, 5)); sneak.AddComponent<TutorialTrigger>(); });
        GameObject cup = new GameObject("Cup");
        // The cup is built outside Host.Build. The Rigidbody lets it raise trigger contacts like a
        // moving player would.
        cup.AddComponent<Rigidbody>();
        cup.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        Host.Step(2);
        string menu = Text.text;
        // The cup visits the sneak, spawn and run zones in turn.
        foreach (Vector3 at in new[] { sneak.transform.position, spawn.transform.position, run.transform.position })
            Enter(cup, at);
        Assert.Equal(menu, Text.text);
        Assert.Null(spawn.wardenInstance);
        Assert.True(spawn.gameObject.activeSelf && run.gameObject.activeSelf && sneak.activeSelf);
        Assert.False(GameObject.Find("Effect tester").audio.isPlaying);
        Assert.Empty(Host.Errors);

        // The spawn zone still responds to the player after the cup's visits.
        Enter(player, spawn.transform.position);
        Assert.NotNull(spawn.wardenInstance);
    }
}
