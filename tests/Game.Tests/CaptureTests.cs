using UnityEngine;
using Xunit;

/// <summary>J14: the checkpoint reload that a warden's catch ends in, the drug level, zones and spawn points.</summary>
public class CaptureTests : EngineTest
{
    /// <summary>
    /// Spawn positions the reloads are expected to use, compared within Near's 0.01 units. Zone 2's
    /// spawn is the one used for positions such as x = 12.
    /// </summary>
    static readonly Vector3 Zone1Spawn = new Vector3(0f, 0f, -3f), Zone2Spawn = new Vector3(10f, 0f, -3f);

    /// <summary>Level 1 once the stand-up has given control back, the player moved to the position given.</summary>
    static GameObject Level1At(Vector3 position)
    {
        Host.LoadScene("level1_zone1");
        GameObject player = GameObject.FindWithTag("Player");
        // Control comes back only after the stand-up, and the motor being enabled again is the
        // sign of it. The player is moved only after that, so the zone she stands in at capture is
        // the one given.
        Host.Step(1);
        Assert.True(Host.StepUntil(() => player.GetComponent<CharacterMotor>().enabled, 500));
        player.transform.position = position;
        Host.Step(1);
        return player;
    }

    /// <summary>Starts the reload as the warden's catch does, on the player's catch trigger, and steps until the player was replaced.</summary>
    static GameObject Capture()
    {
        GameObject player = GameObject.FindWithTag("Player");
        player.GetComponentInChildren<CatchThePlayer>().StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
        // A destroyed Unity object converts to false, so this waits for the reload to destroy the
        // old player. The extra step lets the new scene's objects run before the lookup.
        Assert.True(Host.StepUntil(() => !player, 400));
        Host.Step(1);
        return GameObject.FindWithTag("Player");
    }

    static bool Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }

    [Fact]
    public void CaughtPlayerWakesInHerZoneOneDrugLevelHigher()
    {
        GameObject player = Level1At(new Vector3(12f, 0f, 2f));
        GameObject camera = Camera.main.gameObject;
        player.GetComponentInChildren<CatchThePlayer>().StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
        // Sixty steps into the fade its effects are already up: blur at 6 iterations, vignette
        // above 4.5.
        Host.Step(60);
        Assert.True(camera.GetComponent<BlurVignetting>().enabled);
        Assert.Equal(6, camera.GetComponent<BlurEffect>().iterations);
        Assert.True(camera.GetComponent<Vignetting>().intensity > 4.5f);
        Assert.True(Host.StepUntil(() => !player, 200));
        Host.Step(1);
        GameObject again = GameObject.FindWithTag("Player");
        Assert.Equal("level1_zone1", Application.loadedLevelName);
        // The player was at x = 12 in zone 2 when caught, so she wakes at zone 2's spawn even
        // though the scene reloaded is level1_zone1.
        Assert.True(Near(Zone2Spawn, again.transform.position));
        Assert.Equal(2f, PlayerState.Instance.currentDrugLevel);
        Assert.True(again.transform.FindChild("Girl").animation.IsPlaying("StandUp"));
        Assert.True(again.GetComponent<HideController>().startMinigameTutorial);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AWardenWhoSeesHuntsAndReachesThePlayerPlaysTheCaptureThenTheReloadFollowsOnce()
    {
        // At the west end of zone 1 the player is seen through the ward's doorway.
        GameObject player = Level1At(new Vector3(-4f, 0f, -3f));
        BehaviorRunner warden = Object.FindObjectOfType<BehaviorRunner>();
        WardenAnimationEventHandler model = warden.GetComponentInChildren<WardenAnimationEventHandler>();
        CatchThePlayer catcher = player.GetComponentInChildren<CatchThePlayer>();
        Assert.True(Host.StepUntil(() => warden.state == BehaviorRunner.AIState.hunting, 500));
        Assert.True(Host.StepUntil(() => catcher.playerCaught, 500));
        Assert.Same(warden.transform, catcher.warden);
        Assert.True(Host.StepUntil(() => model.animation.IsPlaying("CatchPlayerFrontSyringe_finalCopy"), 200));
        Assert.Equal(PlayerState.State.caught, PlayerState.Instance.currentState);
        Assert.False(player.GetComponent<CharacterMotor>().enabled);
        Assert.True(model.SyringePartOne.renderer.enabled);
        Assert.True(Host.StepUntil(() => GameObject.FindWithTag("Girl").transform.parent == model.LeftHand.transform, 200));
        Assert.True(Host.StepUntil(() => !player, 500));
        Host.Step(1);
        Assert.True(Near(Zone1Spawn, GameObject.FindWithTag("Player").transform.position));
        // Three hundred more steps with the level still at 2 shows the catch was counted once.
        Host.Step(300);
        Assert.Equal(2f, PlayerState.Instance.currentDrugLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DrugLevelClimbsToThreeAndTheThirdCaptureReturnsToTheMenu()
    {
        Level1At(Zone1Spawn);
        Capture();
        Assert.Equal(2f, PlayerState.Instance.currentDrugLevel);
        Capture();
        Assert.Equal(3f, PlayerState.Instance.currentDrugLevel);
        GameObject player = GameObject.FindWithTag("Player");
        player.GetComponentInChildren<CatchThePlayer>().StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
        // At drug level 3 a further capture loads the menu instead of reloading the level.
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "3DMenu", 400));
        Host.Step(1);
        // The menu scene keeps neither the game state nor a player.
        Assert.Null(Object.FindObjectOfType<GameState>());
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ZoneLevelNameChoosesTheLevelToReloadAndAZoneWithoutOneKeepsTheLast()
    {
        Level1At(new Vector3(2f, 0f, 2f));
        // Zone 1, under x = 2, carries a level name, so the reload overwrites this value with
        // level1_zone1. Zone 2, under x = 12, carries none, so the value set before the second
        // capture is kept and loaded.
        GameState.Instance.levelToLoad = "First_Cutscene";
        Capture();
        Assert.Equal("level1_zone1", Application.loadedLevelName);
        Assert.Equal("level1_zone1", GameState.Instance.levelToLoad);

        GameObject.FindWithTag("Player").transform.position = new Vector3(12f, 0f, 2f);
        GameState.Instance.levelToLoad = "Second_Floor_1";
        Capture();
        Assert.Equal("Second_Floor_1", Application.loadedLevelName);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WithNoZoneUnderThePlayerTheFirstSpawnPointIsUsed()
    {
        // The point (40, 0, 40) lies outside every zone, so the reload falls back to the first
        // spawn point.
        Level1At(new Vector3(40f, 0f, 40f));
        GameObject again = Capture();
        Assert.True(Near(Zone1Spawn, again.transform.position));
        Assert.True(again.transform.FindChild("Girl").animation.IsPlaying("StandUp"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DeadZoneRespawnsAtTheSameDrugLevel()
    {
        GameObject player = Level1At(Zone2Spawn);
        Host.Build(() =>
        {
            GameObject pit = new GameObject("Pit");
            // The default unit box centred at y = 0.5 covers the spot the player is moved to.
            pit.transform.position = new Vector3(12f, 0.5f, 3f);
            pit.AddComponent<BoxCollider>().isTrigger = true;
            pit.AddComponent<DeadZone>();
        });
        player.transform.position = new Vector3(12f, 0f, 3f);
        Assert.True(Host.StepUntil(() => !player, 10));
        Host.Step(1);
        Assert.True(Near(Zone2Spawn, GameObject.FindWithTag("Player").transform.position));
        // A dead zone respawns her without raising the drug level from its starting 1.
        Assert.Equal(1f, PlayerState.Instance.currentDrugLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AGameStateReadBeforeItWakesAndBeforeThePlayerComesStaysAndPlacesHerWhenSheDoes()
    {
        GameState state = null;
        Host.Build(() =>
        {
            Scenes.Zone("Zone 1", Vector3.zero, null);
            state = ((GameObject)Object.Instantiate(Resources.Load("_Prefabs/_GameState"))).GetComponent<GameState>();
            // Instance has to answer even before this object's Awake has run. The state must then
            // survive until a player exists and place her.
            Assert.Same(state, GameState.Instance); // as another object's Awake may, before this one's
        });
        Host.Step(2);
        GameObject player = (GameObject)Object.Instantiate(Resources.Load("_Prefabs/Player"));
        Host.Step(2);
        Assert.True(state);
        Assert.Same(player.transform, state.player);
        Assert.True(Near(Zone1Spawn, player.transform.position));
        Assert.Empty(Host.Errors);
    }
}

/// <summary>J14 from a search: the player hidden in the closet with her game running is found by a warden's room check and caught from her spot, taken as a closet, a bed or a desk.</summary>
public class SearchCaptureTests : HidingSceneTest
{
    [Theory]
    [InlineData(HidingPlace.HidingPlaceType.closet, "ClosetSyringe_finalCopy")]
    [InlineData(HidingPlace.HidingPlaceType.bed, "SofaSyringe_finalCopy")]
    [InlineData(HidingPlace.HidingPlaceType.desk, "TableSyringe_finalCopy")]
    public void ASearchThatFindsTheHidingPlayerPlaysTheCaptureFromHerSpotThenTheReloadFollowsOnce(HidingPlace.HidingPlaceType type, string capture)
    {
        // The hiding scene with what the capture and the reload read, reloaded as "Ward".
        Host.RegisterScene("Ward", () =>
        {
            Objects(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
            GameObject catcher = Make("Catch", new Vector3(0f, 1f, 0f), player.transform);
            catcher.AddComponent<BoxCollider>().isTrigger = true;
            catcher.AddComponent<CatchThePlayer>();
            player.AddComponent<InputController>();
            player.AddComponent<AudioSource>();
            PlayerFootstepSoundwaveEmitter steps = player.AddComponent<PlayerFootstepSoundwaveEmitter>();
            steps.footstepRunClipsCarpet = steps.footstepRunClipsStone = steps.footstepRunClipsWood = new AudioClip[0];
            cam.gameObject.AddComponent<BlurVignetting>().enabled = false;
            girl.animation.AddClip(new AnimationClip { length = 2f }, "StandUp");
            // The search sends the warden to the same point the hiding place already uses.
            closet.WardenGoToFindPlayer = closet.wardenGoTo;
            closet.hidingPlaceType = type;
            Make("Body", Vector3.zero, girl.transform).AddComponent<SkinnedMeshRenderer>();
            closet.GetComponentInChildren<Animation>().AddClip(new AnimationClip { length = 3f }, "PleaseDontCrash");
            Make("Spawn Point", new Vector3(0f, 1f, 0f), null, "Respawn").AddComponent<SpawnPoint>();
            AstarPath astar = Make("A*", Vector3.zero).AddComponent<AstarPath>();
            // 40 by 40 nodes of 0.5 give a 20-unit graph.
            astar.width = astar.depth = 40;
            astar.nodeSize = 0.5f;
            Make("Global AI Movement Parameters", Vector3.zero).AddComponent<GlobalAIMovementParameters>();
            Make("Global AI Search Parameters", Vector3.zero).AddComponent<GlobalAISearchParameters>();
            Make("Global AI Hearing Parameters", Vector3.zero).AddComponent<GlobalAIHearingParams>();
        });
        Host.LoadScene("Ward");
        Host.Step(1);
        Press("Interact");
        Assert.True(Host.StepUntil(() => hide.hidden, 600));
        // A warden comes in on a patrol whose first point checks the bedroom; her game starts, and
        // its board tipped over raises her spot's weight.
        BehaviorRunner runner = null;
        Host.Build(() =>
        {
            Patrol patrol = Make("Ward Patrol", Vector3.zero).AddComponent<Patrol>();
            foreach (float x in new[] { -4f, 4f })
                patrol.points.Add(Make("Ward P", new Vector3(x, 0f, -4f), patrol.transform).AddComponent<PatrolPoint>());
            CheckRoomAction check = patrol.points[0].gameObject.AddComponent<CheckRoomAction>();
            check.roomToCheck = GameObject.Find("Bedroom").GetComponent<Room>();
            patrol.points[0].actions.Add(check);
            runner = Scenes.Warden(new Vector3(-4f, 0f, -4f));
        });
        Assert.True(Host.StepUntil(() => hc.playingMinigame, 100));
        Host.Step(60);
        Transform board = GameObject.Find("Balance_component").transform;
        // Tips the board 50 degrees about its own forward axis, which raises the spot's weight.
        board.rotation = Quaternion.AngleAxis(50f, board.forward) * board.rotation;
        CatchThePlayer catcher = player.GetComponentInChildren<CatchThePlayer>();
        // Read before the catch; the reload must add exactly 1 to it.
        float drugLevel = PlayerState.Instance.currentDrugLevel;
        Assert.True(Host.StepUntil(() => catcher.playerCaught, 2000));
        Assert.Same(closet, catcher.hidingPlace);
        Animation model = runner.GetComponentInChildren<Animation>(), door = closet.GetComponentInChildren<Animation>();
        Assert.True(Host.StepUntil(() => model.IsPlaying(capture), 500));
        // && binds tighter than ||. A closet waits for its door animation; a bed or desk has none
        // and waits for the board to go instead.
        Assert.True(Host.StepUntil(() => door.IsPlaying("PleaseDontCrash") || type != HidingPlace.HidingPlaceType.closet && !board.gameObject.activeSelf, 200));
        Assert.False(board.gameObject.activeSelf);
        // The fade starts once: its vignette, turned off again, stays off.
        BlurVignetting fade = cam.GetComponent<BlurVignetting>();
        Assert.True(Host.StepUntil(() => fade.enabled, 1200));
        // Turning the vignette off again and finding it still off shows the fade was not started a
        // second time.
        fade.enabled = false;
        Host.Step(5);
        Assert.False(fade.enabled);
        // Keeps the caught object, since the player field may name another one after the reload.
        GameObject caught = player;
        Assert.True(Host.StepUntil(() => !caught, 1500));
        Host.Step(1);
        Assert.True(GameObject.FindWithTag("Girl").animation.IsPlaying("StandUp"));
        Host.Step(20);
        Assert.Equal(drugLevel + 1f, PlayerState.Instance.currentDrugLevel);
        Assert.Empty(Host.Errors);
    }
}
