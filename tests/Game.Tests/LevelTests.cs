/*
 * Runs full scenes loaded by Host.LoadScene, with small fixtures added through Host.Build, and
 * follows them frame by frame through fades, animations, level streaming and full loads. Go,
 * Trigger and Clip are bare builders: an object with only a name, tag and position, that object
 * with a trigger box, and a named clip added to an Animation. DoctorsRoom assembles the ending
 * from the Player prefab and hand-made objects, and the last test walks it from the doctor's turn
 * to the end scene and on to the menu. Waits use StepUntil with a frame cap, and most tests end by
 * checking that Host.Errors is empty.
 */
using UnityEngine;
using Xunit;

/// <summary>J04 the opening cutscene and a level's start, J15 level streaming and floors, J23 the ending.</summary>
public class LevelTests : EngineTest
{
    static GameObject Trigger(string name, Vector3 at)
    {
        GameObject go = Go(name, at);
        // A BoxCollider's default size is one unit on each side.
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    static AnimationClip Clip(Animation animation, string name, float length)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        // Registered under its own name, which is what IsPlaying and the cutscene arrays refer to.
        animation.AddClip(clip, name);
        return clip;
    }

    /// <summary>Level 1 after its first frame, with the player returned.</summary>
    static GameObject Level1()
    {
        Host.LoadScene("level1_zone1");
        Host.Step(1);
        return GameObject.FindWithTag("Player");
    }

    [Fact]
    public void CutsceneFadesInPlaysToItsEndThenFadesOutAndLoadsLevel1()
    {
        Host.LoadScene("First_Cutscene");
        GUITexture picture = GameObject.Find("Cutscene").GetComponent<GUITexture>();
        Animation girl = GameObject.Find("Girl").animation;
        Host.Step(60);
        // After 60 frames the picture is fully transparent while the girl's animation still plays.
        Assert.True(picture.color.a <= 0f);
        Assert.True(girl.isPlaying);
        Assert.True(Host.StepUntil(() => !girl.isPlaying, 200));
        Host.Step(20);
        // Twenty frames after the animation ends, the blur vignette is on and the listener volume
        // is below 1; the picture then fades up to 150/255, and the next level loads with the
        // volume back at 1.
        Assert.True(Camera.main.GetComponent<BlurVignetting>().enabled);
        Assert.True(AudioListener.volume < 1f);
        Assert.True(Host.StepUntil(() => picture.color.a >= 150f / 255f, 100));
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "level1_zone1", 100));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MenuButtonCutsTheCutsceneShort()
    {
        Host.LoadScene("First_Cutscene");
        Host.Step(5);
        Host.SetButton("Menu", true);
        Host.Step(1);
        Host.SetButton("Menu", false);
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "level1_zone1", 200));
        // Pressing Menu five frames in reaches level 1 before 4 s of game time.
        Assert.True(Time.time < 4f);
    }

    [Fact]
    public void LevelStartsFromBlackWithTheStandUpAndGivesControlBackWhenItEnds()
    {
        GameObject player = Level1();
        Animation girl = player.transform.FindChild("Girl").animation;
        CharacterMotor motor = player.GetComponent<CharacterMotor>();
        CameraController look = Camera.main.GetComponent<CameraController>();
        BlurEffect blur = Camera.main.GetComponent<BlurEffect>();
        GUITexture black = GameState.Instance.guiTex;
        Assert.True(girl.IsPlaying("StandUp"));
        Assert.False(motor.enabled);
        Assert.False(look.enabled);
        Assert.True(blur.enabled);
        // The black overlay starts partly faded, with alpha above 0 and at most 0.5.
        Assert.True(black.color.a > 0f && black.color.a <= 0.5f);
        // The motor and look come back as StandUp ends, with the vertical look axis and no black;
        // the blur goes later and the vignette rests at 4.5.
        Assert.True(Host.StepUntil(() => motor.enabled, 300));
        Assert.False(girl.IsPlaying("StandUp"));
        Assert.True(look.enabled);
        Assert.Equal(CameraController.RotationAxes.MouseY, look.axes);
        Assert.True(black.color.a <= 0f);
        Assert.True(Host.StepUntil(() => !blur.enabled, 300));
        Assert.Equal(4.5f, Camera.main.GetComponent<Vignetting>().intensity);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LevelPartLoadsAdditivelyRescansTheGraphAndAnotherPartUnloads()
    {
        Host.RegisterScene("Wing", () =>
        {
            // The wall covers x 11 to 13, y 0 to 2 and z 2 to 4, so after the load it blocks the
            // graph point (12, 0, 3), which is walkable before it.
            GameObject wall = Go("Wing Wall", new Vector3(12f, 1f, 3f));
            wall.transform.parent = Go("Wing", Vector3.zero).transform;
            wall.layer = LayerMask.NameToLayer("Obstacles");
            wall.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            // Entering this trigger removes Zone 1 and the trigger itself.
            Trigger("Wing Entrance", new Vector3(12f, 1f, -2f)).AddComponent<LevelUnloading>().GameObjectName = "Zone 1";
        });
        GameObject player = Level1();
        AstarPath astar = null;
        GameObject loader = null;
        Host.Build(() =>
        {
            astar = Go("A*", Vector3.zero).AddComponent<AstarPath>();
            astar.center = new Vector3(10f, 0f, 0f);
            astar.width = astar.depth = 10;
            loader = Trigger("Wing Loader", new Vector3(8f, 1f, 0f));
            loader.AddComponent<LevelLoading>().SceneName = "Wing";
        });
        Assert.True(astar.IsWalkable(new Vector3(12f, 0f, 3f)));
        player.transform.position = new Vector3(8f, 0f, 0f);
        Host.Step(3);
        Assert.NotNull(GameObject.Find("Wing"));
        Assert.False(astar.IsWalkable(new Vector3(12f, 0f, 3f)));
        // The loader turns its own collider off after firing and records the scene in levelToLoad.
        Assert.False(loader.collider.enabled);
        Assert.Equal("Wing", GameState.Instance.levelToLoad);
        player.transform.position = new Vector3(12f, 0f, -2f);
        Host.Step(2);
        Assert.Null(GameObject.Find("Zone 1"));
        Assert.Null(GameObject.Find("Wing Entrance"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WholeLevelLoadPlacesThePlayerAtTheSpecialCaseSpawnPoint()
    {
        GameObject player = Level1();
        Host.Build(() =>
        {
            LevelLoading loading = Trigger("Stairs", new Vector3(12f, 1f, 0f)).AddComponent<LevelLoading>();
            loading.SceneName = "Second_Floor_1";
            // A whole-level load rather than an additive one.
            loading.loadAdditively = false;
        });
        player.transform.position = new Vector3(12f, 0f, 0f);
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "Second_Floor_1", 10));
        Host.Step(2);
        GameObject again = GameObject.FindWithTag("Player");
        // The new level's player is found again by tag and stands at (1, 0, 44), with no stand-up
        // and a drug level of 1.
        Assert.True(Vector3.Distance(new Vector3(1f, 0f, 44f), again.transform.position) < 0.01f);
        Assert.False(again.transform.FindChild("Girl").animation.IsPlaying("StandUp"));
        Assert.Equal(1f, PlayerState.Instance.currentDrugLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NextFloorTriggerShowsTheVideoWhileTheFloorLoads()
    {
        GameObject player = Level1();
        MovieTexture video = new MovieTexture { name = "Stairs", duration = 2f };
        GameObject stairs = null;
        Host.Build(() =>
        {
            stairs = Trigger("Stairs", new Vector3(12f, 1f, 0f));
            stairs.AddComponent<GotoNextFloorTrigger>().video = video;
            stairs.AddComponent<NextLevel>();
        });
        Host.Step(1);
        // The video's name is drawn only after the trigger fires.
        Assert.DoesNotContain("Stairs", Host.Drawn);
        player.transform.position = new Vector3(12f, 0f, 0f);
        Host.Step(2);
        Assert.Equal("Second_Floor_1", Application.loadedLevelName);
        Assert.Contains("Stairs", Host.Drawn);
        Assert.True(video.isPlaying);
        // The trigger object is destroyed, checked through Unity's overloaded bool, and by then
        // the video has stopped.
        Assert.True(Host.StepUntil(() => !stairs, 200));
        Assert.False(video.isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void KeptObjectWakesItsChildrenAndMovesToTheEndSceneCameraAfterALoad()
    {
        Level1();
        GameObject rig = null, lamp = null;
        Host.Build(() =>
        {
            rig = Go("Rig", Vector3.zero);
            rig.transform.parent = GameObject.Find("Zone 1").transform;
            rig.AddComponent<DontDestroyOnLoadScript>();
            rig.AddComponent<ActivateRecursivelyOnLevelWasLoaded>().homeLevel = "level1_zone1";
            lamp = Go("Lamp", Vector3.zero);
            lamp.transform.parent = rig.transform;
            lamp.SetActive(false);
        });
        Host.Step(1);
        // After one frame the rig is a root object, which DontDestroyOnLoad needs, and the
        // inactive lamp has been switched on.
        Assert.Null(rig.transform.parent);
        Assert.True(lamp.activeSelf);
        // Switched off again, so the EndScene load has to wake it a second time.
        lamp.SetActive(false);
        Application.LoadLevel("EndScene");
        Host.Step(2);
        Assert.True(rig);
        Assert.True(lamp.activeSelf);
        // In the end scene the rig moves onto the EndSceneCamera's position.
        Assert.Equal(GameObject.FindWithTag("EndSceneCamera").transform.position, rig.transform.position);
    }

    [Fact]
    public void CurrentZoneIsShownAndAFloorWithoutAZoneIsMarked()
    {
        GameObject player = Level1();
        Host.Build(() =>
        {
            Go("Zone HUD", Vector3.zero).AddComponent<GUIShowCurrentZone>();
            GameObject corridor = Go("Corridor", new Vector3(0f, -0.5f, 20f));
            corridor.layer = LayerMask.NameToLayer("Ground");
            corridor.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 10f);
        });
        Host.Step(1);
        // The zone is drawn as the Transform's ToString: its name followed by the type.
        Assert.Contains("Zone 1 (UnityEngine.Transform)", Host.Drawn);
        player.transform.position = new Vector3(10f, 0f, 0f);
        Host.Step(1);
        Assert.Contains("Zone 2 (UnityEngine.Transform)", Host.Drawn);
        player.transform.position = new Vector3(0f, 0f, 20f);
        // Over the corridor, which lies in no zone, the last zone stays shown, and a Beacon
        // records a stack trace through TileHelper.TraceUp.
        Host.Step(1);
        Assert.Contains("Zone 2 (UnityEngine.Transform)", Host.Drawn);
        Beacon beacon = GameObject.Find("/Indicators/Zone not found here").GetComponent<Beacon>();
        Assert.Contains("TileHelper.TraceUp", beacon.stackTrace);
        Assert.Empty(Host.Errors);
    }

    static GameObject Go(string name, Vector3 at, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.position = at;
        return go;
    }

    /// <summary>The doctor's room: the player, the doctor, the door that swings into the doorway, its handle, the music and the cutscene's trigger.</summary>
    static FinalCutscene DoctorsRoom()
    {
        GameObject player = (GameObject)Object.Instantiate(Resources.Load("_Prefabs/Player"));
        // Added disabled to the prefab's camera.
        player.transform.FindChild("Main Camera").gameObject.AddComponent<DepthOfField34>().enabled = false;
        player.transform.FindChild("Main Camera").gameObject.AddComponent<GlobalFog>().enabled = false;
        Animation girl = player.transform.FindChild("Girl").animation, doctor = Go("Doctor", Vector3.zero).AddComponent<Animation>();
        // At z 5, away from the doorway trigger at z 8; the test later moves it onto that trigger.
        Go("Door", new Vector3(0f, 1f, 5f), "DoctorsRoomDoor").AddComponent<Rigidbody>().gameObject.AddComponent<BoxCollider>();
        EnteringDoctorsRoomTrigger entering = Trigger("Doorway", new Vector3(0f, 1f, 8f)).AddComponent<EnteringDoctorsRoomTrigger>();
        entering.doctor = doctor.gameObject;
        entering.doctorsAnimation = new[] { Clip(doctor, "DoctorTurn", 2f) };
        GameObject handle = Go("Handle", Vector3.zero);
        handle.transform.parent = Go("Hinge", Vector3.zero).transform;
        handle.transform.parent.parent = Go("Panel", Vector3.zero).transform;
        // Frame is the root of the Frame, Panel, Hinge, Handle chain, so the door's Animation sits
        // on Frame.
        handle.transform.parent.parent.parent = Go("Frame", Vector3.zero).transform;
        DoorHandle door = handle.AddComponent<DoorHandle>();
        door.doorAnim = handle.transform.root.gameObject.AddComponent<Animation>();
        Clip(door.doorAnim, "DoorClose", 1f);
        door.doorClosingSounds = new AudioClip[0];
        AudioSource music = Go("Music", Vector3.zero, "CutSceneAudioSource").AddComponent<AudioSource>();
        // 441000 samples at 44100 Hz is 10 seconds of mono audio.
        music.clip = AudioClip.Create("Music", 441000, 1, 44100, false, false);
        FinalCutscene final = Trigger("Doctor's Room", new Vector3(0f, 1f, 20f)).AddComponent<FinalCutscene>();
        // Enter and Kneel are listed for the cutscene; the kick and crawl-out clips exist only on
        // the girl's Animation.
        final.girlsAnimation = new[] { Clip(girl, "Enter", 1f), Clip(girl, "Kneel", 2f) };
        Clip(girl, "girl_kick", 1f);
        Clip(girl, "GirlAnimationGRawlOut", 3f);
        final.doctorsAnimation = entering.doctorsAnimation;
        final.doctor = doctor.gameObject;
        final.handle = handle;
        final.pipe = Go("Pipe", Vector3.zero);
        final.guiTex = Go("Black", Vector3.zero).AddComponent<GUITexture>();
        final.guiTex.color = new Color(0f, 0f, 0f, 0f);
        // The player is placed at these in turn: z 22 when Kneel plays and z 24 when the crawl-out
        // plays.
        final.steps = new[] { Go("Step 1", new Vector3(0f, 0f, 22f)).transform, Go("Step 2", new Vector3(0f, 0f, 24f)).transform };
        final.timings = new[] { 2f };
        final.speed = 2f;
        final.cutSceneAudio = new[] { music.clip };
        return final;
    }

    [Fact]
    public void DoctorsRoomCutscenePlaysItsSequenceThenTheEndSceneReturnsToTheMenu()
    {
        FinalCutscene final = null;
        Host.Build(() => final = DoctorsRoom());
        Assert.NotNull(GameState.Instance); // removed by the ending before the end scene
        Animation doctor = final.doctor.animation, girl = GameObject.FindWithTag("Girl").animation;
        GameObject player = GameObject.FindWithTag("Player"), pipe = final.pipe;
        // The doctor turns on the first frame and again when the door reaches the doorway trigger,
        // and each turn is over within 30 frames.
        Host.Step(1);
        Assert.True(doctor.IsPlaying("DoctorTurn"));
        Host.Step(30);
        Assert.False(doctor.isPlaying);
        GameObject.Find("Door").transform.position = new Vector3(0f, 1f, 8f);
        Host.Step(1);
        Assert.True(doctor.IsPlaying("DoctorTurn"));
        Host.Step(30);
        Assert.False(doctor.isPlaying);
        player.transform.position = new Vector3(0f, 0f, 20f);
        Host.Step(3);
        // Three frames after the player reaches the trigger at z 20, movement is off, the music
        // plays and the door handle is closing.
        Assert.False(player.GetComponent<CharacterMotor>().enabled);
        Assert.True(GameObject.Find("Music").audio.isPlaying);
        Assert.Equal(DoorHandle.State.closing, final.handle.GetComponent<DoorHandle>().state);
        // These waits use 0.05 s frames; the pipe is hidden before the girl kneels.
        Assert.True(Host.StepUntil(() => !pipe.activeSelf, 500, 0.05f));
        Assert.True(Host.StepUntil(() => girl.IsPlaying("Kneel"), 100, 0.05f));
        Assert.Equal(new Vector3(0f, 0f, 22f), player.transform.position);
        Assert.True(Host.StepUntil(() => girl.IsPlaying("GirlAnimationGRawlOut"), 300, 0.05f));
        Assert.Equal(new Vector3(0f, 0f, 24f), player.transform.position);
        Host.Step(60, 0.05f);
        // After 60 more frames of 0.05 s the black overlay sits at 150/255, compared to one
        // decimal place.
        Assert.Equal(150f / 255f, final.guiTex.color.a, 1);
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "EndScene", 100, 0.05f));

        Host.Step(1);
        // The end scene starts without GameState, the player or the English object, but with a
        // Danish one.
        Assert.Null(Object.FindObjectOfType(typeof(GameState)));
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.Null(GameObject.Find("English"));
        Transform danish = GameObject.Find("Danish").transform;
        GUITexture logo = GameObject.Find("Logo").GetComponent<GUITexture>();
        Assert.Equal(0f, logo.color.a);
        // The logo fades from 0 to full while the Danish object rises above y 15, and the next
        // frame loads 3DMenu.
        Assert.True(Host.StepUntil(() => logo.color.a >= 1f, 300, 0.05f));
        Assert.True(danish.position.y > 15f);
        Host.Step(1);
        Assert.Equal("3DMenu", Application.loadedLevelName);
        Assert.Null(Object.FindObjectOfType(typeof(GameState)));
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.Empty(Host.Errors);
    }
}
