/*
 * Builds the player from components as the tests need it: a body with CharacterController and
 * control scripts, a State child holding PlayerState, a Breathing source, a Girl model with lean
 * clips and a camera child. It places the player on a ground tile, then drives input axes and
 * buttons and steps frames. The helpers Child, Sound, Box, Floor, Player and Level are also used
 * by PlayerSoundTests. Rooms builds a two-room scene with a door, a light switch and a locked door
 * kept in static fields, and Press and Turn give one-frame input so that aiming and use can be
 * checked step by step.
 */
using UnityEngine;
using Xunit;
using Floors = GlobalAIHearingParams.FloorType;
using M = PlayerState.MovementState;

/// <summary>J05 movement and camera, J07 looking at and using things.</summary>
public class PlayerTests : EngineTest
{
    /// <summary>
    /// The object is parented first so that local is relative to the parent. The default places the
    /// child at the parent's origin.
    /// </summary>
    internal static GameObject Child(GameObject parent, string name, Vector3 local = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = local;
        return go;
    }
    /// <summary>
    /// Creates a mono clip at 44100 samples a second. For example, 0.2 s gives (int)(44100*0.2) =
    /// 8820 samples.
    /// </summary>
    internal static AudioClip Sound(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false, false); }
    internal static GameObject Box(string name, Vector3 at, bool trigger = false, int layer = 0)
    {
        GameObject go = new GameObject(name) { layer = layer };
        go.transform.position = at;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }
    /// <summary>A ground tile with its floor type; a room's when room is set.</summary>
    internal static GameObject Floor(Vector3 center, Vector3 size, Floors type, bool room = false)
    {
        // Ground tiles go on the Ground layer. Room tiles are also tagged Room and carry a Room
        // component.
        GameObject go = Box("Floor", center, false, LayerMask.NameToLayer("Ground"));
        go.GetComponent<BoxCollider>().size = size;
        go.AddComponent<FloorSoundProperties>().floorType = type;
        if (room) { go.tag = "Room"; go.AddComponent<Room>(); }
        return go;
    }
    /// <summary>The player as its prefab joins it: motor, input, stamina, hiding, lean, state, breathing, model and camera.</summary>
    internal static GameObject Player(Vector3 at)
    {
        GameObject player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        player.transform.position = at;
        // The center sits 1 above the transform, so with the default controller height of 2 the
        // capsule's bottom is at the transform.
        player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        foreach (System.Type type in new[] { typeof(InputController), typeof(Hide), typeof(HideController), typeof(LeanToTheSide) })
            player.AddComponent(type);
        Child(player, "State").AddComponent<PlayerState>();
        Child(player, "Breathing").AddComponent<AudioSource>();
        GameObject girl = Child(player, "Girl");
        girl.tag = "Girl";
        Animation model = girl.AddComponent<Animation>();
        // ClampForever holds a lean clip at its last frame instead of looping it.
        foreach (string lean in new[] { "girl_lean_left", "girl_lean_right" })
            model.AddClip(new AnimationClip { length = 1f, wrapMode = WrapMode.ClampForever }, lean);
        // The eye height is 1.6, and Rooms puts the door handle and both switches at that height,
        // level with the camera.
        GameObject camera = Child(player, "Main Camera", new Vector3(0f, 1.6f, 0f));
        camera.tag = "MainCamera";
        foreach (System.Type type in new[] { typeof(Camera), typeof(CameraController), typeof(PlayerInteracter) })
            camera.AddComponent(type);
        return player;
    }
    internal static GameObject Level(Floors type = Floors.wood)
    {
        GameObject player = null;
        Host.Build(() =>
        {
            // A tile centred at y -0.1 with a height of 0.2 has its top at y 0, where the player
            // stands.
            Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), type);
            player = Player(Vector3.zero);
        });
        return player;
    }
    static M Movement { get { return PlayerState.Instance.currentMovement; } }

    [Fact]
    public void AxesWalkSneakRunAndLeanThePlayer()
    {
        GameObject player = Level();
        Host.SetAxis("Vertical", 1f);
        // Fifty frames at full axis move the player about 1 unit along +z.
        Host.Step(50);
        Assert.Equal(M.walk, Movement);
        Assert.InRange(player.transform.position.z, 0.9f, 1.1f);
        Host.SetButton("Sneak", true);
        Host.Step(2);
        Assert.Equal(M.sneak, Movement);
        Host.SetButton("Sneak", false);
        Host.SetButton("Run", true);
        Host.Step(3);
        Assert.Equal(M.run, Movement);
        Host.SetAxis("Vertical", 0f);
        Host.Step(2);
        Assert.Equal(M.idle, Movement);

        Animation model = GameObject.FindWithTag("Girl").animation;
        // With both lean axes held, left wins, and its clip's normalizedTime follows the 0.5 axis
        // value. Right takes over only once left is released.
        Host.SetAxis("Lean Left", 0.5f);
        Host.SetAxis("Lean Right", 1f);
        Host.Step(1);
        Assert.InRange(model["girl_lean_left"].normalizedTime, 0.5f, 0.53f);
        Assert.False(model["girl_lean_right"].enabled);
        Host.SetAxis("Lean Left", 0f);
        Host.Step(1);
        Assert.False(model["girl_lean_left"].enabled);
        Assert.True(model["girl_lean_right"].enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RunningDrainsStaminaUntilExhaustedThenItRecovers()
    {
        GameObject player = Level();
        RunController run = player.GetComponent<RunController>();
        // These short values keep the drain and the recovery within the 100-frame limits below.
        run.runTime = 1f;
        run.exhaustionPenalty = 0.5f;
        run.exhaustionSounds.Add(Sound("gasp", 0.2f));
        run.coolDownSounds.Add(Sound("pant", 0.5f));
        // Stamina starts full, at 1, before any running.
        Host.Step(5);
        Assert.Equal(1f, run.stamina);
        Host.SetAxis("Vertical", 1f);
        Host.SetButton("Run", true);
        // Runs with Vertical held until CharacterMotor reports canrun false. Stamina is then 0,
        // and the gasp clip is on the Breathing child's source.
        Assert.True(Host.StepUntil(() => !player.GetComponent<CharacterMotor>().movement.canrun, 100));
        Assert.Equal(0f, run.stamina);
        AudioSource breath = player.transform.Find("Breathing").audio;
        Assert.Equal("gasp", breath.clip.name);
        Host.Step(2);
        // Two frames later the player is made to walk although Run is still held, and it runs
        // again within 100 frames.
        Assert.Equal(M.walk, Movement);
        Assert.True(Host.StepUntil(() => Movement == M.run, 100));
        Host.SetButton("Run", false);
        float low = run.stamina;
        // Releasing Run switches the breathing to the pant clip, and stamina climbs above its low
        // point.
        Assert.True(Host.StepUntil(() => breath.clip.name == "pant" && breath.isPlaying, 100));
        Assert.True(run.stamina > low);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MouseLookKeepsItsLimitsAndForceLookTurnsItBackAndGivesControlBack()
    {
        GameObject player = Level();
        new GameObject("Look").AddComponent<ForceLook>();
        CameraController look = Camera.main.GetComponent<CameraController>();
        // Five frames at Mouse X 1 turn the body 75°, so one axis unit turns 15° a frame. Mouse Y
        // 1 over the same frames pitches the camera only to the 30° cap.
        look.maximumY = 30f;
        Host.SetAxis("Mouse X", 1f);
        Host.SetAxis("Mouse Y", 1f);
        Host.Step(5);
        Host.SetAxis("Mouse X", 0f);
        Host.SetAxis("Mouse Y", 0f);
        Assert.InRange(player.transform.eulerAngles.y, 74.9f, 75.1f);
        Assert.InRange(Quaternion.Angle(Camera.main.transform.localRotation, Quaternion.AngleAxis(-30f, Vector3.right)), 0f, 0.1f);
        // ForceLook takes look control away at about 5 s of game time. It gives control back with
        // maximumY set to 10, and the camera's local rotation is reset one frame later.
        Assert.True(Host.StepUntil(() => !look.enabled, 300));
        Assert.InRange(Time.time, 5f, 5.2f);
        Assert.True(Host.StepUntil(() => look.enabled, 100));
        Assert.Equal(10f, look.maximumY);
        Host.Step(1);
        Assert.Equal(0f, Quaternion.Angle(Camera.main.transform.localRotation, Quaternion.identity));
    }

    [Fact]
    public void HoldDownStopsTheBodyAndNarrowsTheCameraOnlyViewUntilReleased()
    {
        GameObject player = Level();
        HoldDown hold = player.AddComponent<HoldDown>();
        // The camera may turn 20° while the player is held. Three frames at 15° would reach 45°,
        // so the 20° cap shows in the camera while the body stays at yaw 0.
        hold.CanTurnDegree = 20f;
        Host.Step(1);
        hold.holdDown = true;
        Host.SetAxis("Mouse X", 1f);
        Host.Step(3);
        Assert.False(player.GetComponent<CharacterMotor>().enabled);
        Assert.Equal(0f, player.transform.eulerAngles.y);
        Assert.InRange(Quaternion.Angle(Camera.main.transform.localRotation, Quaternion.identity), 19.9f, 20.1f);
        hold.holdDown = false;
        Host.Step(1);
        Assert.True(player.GetComponent<CharacterMotor>().enabled);
        // Releasing restores the motor and sets maximumX to 150.
        Assert.Equal(150f, Camera.main.GetComponent<CameraController>().maximumX);
    }

    [Fact]
    public void LockZonesFreeAndLockThePlayersHeight()
    {
        GameObject player = Level();
        Host.Build(() =>
        {
            // There is a free zone at the start and a lock zone at z 10. A raised tile runs from z
            // 4.5 to 10.5, with its top at y 0.5.
            Box("Free", new Vector3(0f, 1f, 0f), true).AddComponent<DeactivatePlayersLockYPosition>();
            Box("Lock", new Vector3(0f, 1f, 10f), true).AddComponent<ActivatePlayersLockYPosition>();
            Floor(new Vector3(0f, 0.4f, 7.5f), new Vector3(2f, 0.2f, 6f), Floors.wood);
        });
        Host.Step(2);
        Assert.False(player.GetComponent<InputController>().lockYPosition);
        // Placed on the raised tile outside both zones, the player keeps its height of 0.5.
        player.transform.position = new Vector3(0f, 0.5f, 5f);
        Host.Step(2);
        Assert.Equal(0.5f, player.transform.position.y, 3);
        // Inside the lock zone, still above the raised tile, the height goes to 0.048 rather than
        // the tile's top.
        player.transform.position = new Vector3(0f, 0.5f, 10f);
        Host.Step(2);
        Assert.Equal(0.048f, player.transform.position.y, 3);
    }

    [Fact]
    public void FinishZoneSetsHidingAndTheWinThatTheDebugGuiShows()
    {
        GameObject player = Level();
        // The debug GUI draws the player state and the win flag.
        PlayerStateGUI gui = Child(player, "Debug").AddComponent<PlayerStateGUI>();
        gui.ShowDebug = true;
        Box("Finish", new Vector3(0f, 1f, 3f), true).AddComponent<SetPlayerStateOnTriggerEnter>();
        Host.SetAxis("Vertical", 1f);
        // Walking into the trigger at z 3 sets the win and the hiding state. The state later
        // returns to normal with the player past z 3.5.
        Assert.True(Host.StepUntil(() => gui.win, 200));
        Host.Step(1);
        Assert.Contains("YOU WIN !!!1", Host.Drawn);
        Assert.Contains("hiding", Host.Drawn);
        Assert.True(Host.StepUntil(() => PlayerState.Instance.currentState == PlayerState.State.normal, 300));
        Assert.True(player.transform.position.z > 3.5f);
    }

    [Fact]
    public void JumpFixResetsTheModelOnceTheBoneMovesAfterItsActivateEvent()
    {
        GameObject model = null, bone = null;
        Host.Build(() =>
        {
            model = new GameObject("Warden model");
            // The handler on the parent model is disabled.
            model.AddComponent<WardenAnimationEventHandler>().enabled = false;
            bone = Child(model, "Pelvis");
            bone.AddComponent<AnimationJumpFix>();
            AnimationClip clip = new AnimationClip { length = 1f };
            // The Activate event at 0.1 s turns the fix on. Moving the bone afterwards turns it
            // off and zeroes the parent model's local position, which was 2 along z.
            clip.AddEvent(new AnimationEvent { functionName = "Activate", time = 0.1f });
            bone.AddComponent<Animation>().AddClip(clip, "Door");
        });
        bone.animation.Play("Door");
        model.transform.localPosition = new Vector3(0f, 0f, 2f);
        Host.Step(10);
        Assert.True(bone.GetComponent<AnimationJumpFix>().jumpFixActive);
        bone.transform.localPosition = new Vector3(0f, 0f, 1f);
        Host.Step(1);
        Assert.False(bone.GetComponent<AnimationJumpFix>().jumpFixActive);
        Assert.Equal(Vector3.zero, model.transform.localPosition);
    }

    [Fact]
    public void CameraFollowsTheHandsMovement()
    {
        Level();
        GameObject hand = new GameObject("Hand");
        // Moving the hand 0.5 along x moves the camera by the same 0.5 within two frames.
        hand.AddComponent<FollowHandTest>().follow = true;
        hand.transform.position = new Vector3(5f, 1f, 5f);
        Host.Step(1);
        float x = Camera.main.transform.position.x;
        hand.transform.position += new Vector3(0.5f, 0f, 0f);
        Host.Step(2);
        Assert.Equal(0.5f, Camera.main.transform.position.x - x, 3);
    }

    [Fact]
    public void IkBendsTheLimbSoItsEndReachesTheTarget()
    {
        Transform[] bones = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            bones[i] = new GameObject("Bone" + i).transform;
            // Bone1 sits (0,1,0.3) from bone0, and bone2 sits (0,1,0) from bone1, giving lengths
            // of about 1.044 and 1. The target, about 1.28 from the root, is within their combined
            // reach.
            if (i > 0) { bones[i].parent = bones[i - 1]; bones[i].localPosition = new Vector3(0f, 1f, i == 1 ? 0.3f : 0f); }
        }
        Vector3 target = new Vector3(1f, 0.8f, 0f);
        new IKSimple().Solve(bones, target);
        Assert.InRange(Vector3.Distance(bones[2].position, target), 0f, 0.05f);
    }

    /// <summary>
    /// These are set each time Rooms builds the scene and read by the tests that follow it.
    /// </summary>
    static DoorHandle door;
    static Room hall;
    static WardenHearing warden;

    /// <summary>A hall (z &lt; 0) and a cell joined by a door ahead; a light switch to the right, a locked door to the left.</summary>
    static void Rooms()
    {
        // The hall tile spans z -10 to 0 and the cell spans z 0 to 10. The player starts at z -1.5
        // facing +z, with its camera at height 1.6.
        Host.Build(() =>
        {
            int use = LayerMask.NameToLayer("Interactable");
            hall = Floor(new Vector3(0f, -0.1f, -5f), new Vector3(10f, 0.2f, 10f), Floors.wood, true).GetComponent<Room>();
            Floor(new Vector3(0f, -0.1f, 5f), new Vector3(10f, 0.2f, 10f), Floors.stone, true);
            GameObject frame = Child(new GameObject("DoorTile"), "Frame");
            // The pivot is at -0.55 along x and the handle +0.55 from it, so the handle sits over
            // the frame's x of 0, 1.6 high and 0.1 toward the hall.
            GameObject pivot = Child(frame, "Pivot", new Vector3(-0.55f, 0f, 0f));
            GameObject handle = Child(pivot, "Handle", new Vector3(0.55f, 1.6f, -0.1f));
            handle.layer = use;
            handle.AddComponent<BoxCollider>().size = new Vector3(1f, 0.4f, 0.2f);
            handle.AddComponent<MeshRenderer>();
            handle.AddComponent<HighlightableObject>();
            handle.AddComponent<AudioSource>();
            door = handle.AddComponent<DoorHandle>();
            door.doorAnim = pivot.AddComponent<Animation>();
            foreach (string swing in new[] { "DoorOpen", "DoorClose" })
                door.doorAnim.AddClip(new AnimationClip { length = 1f }, swing);
            door.doorPivot = pivot.transform;
            door.doorBase = frame.transform;
            door.doorOpeningSounds = new[] { Sound("creak") };
            door.doorClosingSounds = new[] { Sound("slam") };

            GameObject lightSwitch = Box("Switch", new Vector3(1.5f, 1.6f, -1.5f), false, use);
            // Unity's parent setter keeps the switch's world position 1.5 to the player's right,
            // and the switch becomes a child of the hall object.
            lightSwitch.transform.parent = hall.transform;
            lightSwitch.AddComponent<AudioSource>();
            LightSwitch switcher = lightSwitch.AddComponent<LightSwitch>();
            switcher.lights = new[] { Child(hall.gameObject, "Lamp").AddComponent<Light>() };
            switcher.switchOnSound = new[] { Sound("click on") };
            switcher.switchOffSound = new[] { Sound("click off") };

            // The locked door is at x -1.5, a further 180° round from the switch.
            GameObject locked = Box("Locked door", new Vector3(-1.5f, 1.6f, -1.5f), false, use);
            locked.AddComponent<AudioSource>();
            locked.AddComponent<StaticLockedDoorHandle>().lockedSound = Sound("rattle");

            Player(new Vector3(0f, 0f, -1.5f));
            // The warden stands in the cell, beyond the door.
            warden = PlayerSoundTests.Warden(new Vector3(0f, 0f, 5f));
        });
        Host.Step(1);
    }
    static void Press(string button)
    {
        Host.SetButton(button, true);
        Host.Step(1);
        // The button is released without stepping, so the caller's next step is the one that sees
        // the release.
        Host.SetButton(button, false);
    }
    static void Turn(float degrees)
    {
        // One axis unit turns 15° a frame, so Turn(90) holds Mouse X at 6 for one frame.
        Host.SetAxis("Mouse X", degrees / 15f);
        Host.Step(1);
        Host.SetAxis("Mouse X", 0f);
    }

    [Fact]
    public void AimingHighlightsTheDoorAndInteractOpensAndClosesIt()
    {
        Rooms();
        // Fifty frames give the aim time to settle on the handle.
        Host.Step(50);
        Assert.True(door.GetComponent<HighlightableObject>().IsHightlighted);
        Assert.Equal(2f, door.renderer.material.GetFloat("_RimPower"));
        // The hall lies at negative z, so the door records it as roomNegativeZ.
        Assert.Same(hall, door.roomNegativeZ);
        Press("Interact");
        Assert.True(Host.StepUntil(() => door.state == DoorHandle.State.opening, 3));
        Assert.True(door.doorAnim.IsPlaying("DoorOpen"));
        Assert.Equal("creak", door.audio.clip.name);
        // Opening the door makes a noise that the warden in the cell hears.
        Assert.True(warden.NewSound);
        Assert.Equal(1.4f, warden.LastHeardPosition.z, 3);
        Assert.True(Host.StepUntil(() => door.state == DoorHandle.State.open, 60));
        // A second Interact while the door is open closes it with the closing clip.
        Press("Interact");
        Assert.True(Host.StepUntil(() => door.state == DoorHandle.State.closing, 3));
        Assert.True(door.doorAnim.IsPlaying("DoorClose"));
        Assert.Equal("slam", door.audio.clip.name);
        Assert.True(Host.StepUntil(() => door.state == DoorHandle.State.closed, 60));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TurningUnhighlightsTheDoorTheSwitchTogglesTheLightsALockedDoorRattlesAndNothingDoesNothing()
    {
        Rooms();
        Light lamp = GameObject.Find("Lamp").light;
        Assert.True(door.GetComponent<HighlightableObject>().IsHightlighted);
        // A quarter turn to the right takes the aim off the door and onto the switch.
        Turn(90f);
        Assert.False(door.GetComponent<HighlightableObject>().IsHightlighted);
        Press("Interact");
        Assert.True(hall.IsLit() && lamp.enabled);
        Assert.Equal("click on", GameObject.Find("Switch").audio.clip.name);
        Press("Interact");
        Assert.False(hall.IsLit() || lamp.enabled);
        Assert.Equal("click off", GameObject.Find("Switch").audio.clip.name);

        // A half turn from there faces the locked door at x -1.5.
        Turn(180f);
        AudioSource rattle = GameObject.Find("Locked door").audio;
        Press("Interact");
        Host.Step(10);
        // A second press ten frames later leaves the rattle running, so its time has moved on
        // instead of starting again near 0.
        float time = rattle.time;
        Press("Interact");
        Assert.True(rattle.isPlaying && rattle.clip.name == "rattle" && rattle.time > time);
        // Turning back 90° faces -z, where nothing is aimed at, so Interact changes neither the
        // door nor the light.
        Turn(-90f);
        Press("Interact");
        Assert.Equal(DoorHandle.State.closed, door.state);
        Assert.False(hall.IsLit());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLockTriggerRemovesOnlyTheDoorTilesAtItsPlace()
    {
        Level();
        // Two tiles are tagged Door, one at x -33.2 and one at x -30.
        GameObject near = new GameObject("DoorTile") { tag = "Door" }, far = new GameObject("DoorTile") { tag = "Door" };
        near.transform.position = new Vector3(-33.2f, 0f, 0f);
        far.transform.position = new Vector3(-30f, 0f, 0f);
        Box("Lock zone", new Vector3(0f, 1f, 2f), true).AddComponent<SoundDoorLockTrigger>();
        Host.Step(5);
        Assert.True(near);
        // Walking through the lock zone at z 2 destroys the tile at -33.2 and leaves the one at
        // -30.
        Host.SetAxis("Vertical", 1f);
        Host.Step(60);
        Assert.False(near);
        Assert.True(far);
    }

    [Fact]
    public void DoorSoundsPlayTheClipOfWhoUsesTheDoor()
    {
        DoorSounds sounds = new GameObject("Door").AddComponent<DoorSounds>();
        sounds.gameObject.AddComponent<AudioSource>();
        // The arrays are ordered girl, warden, other, and the who value picks the entry: warden
        // gives the second clip and player gives the first.
        sounds.doorOpeningSounds = new[] { Sound("girl opens"), Sound("warden opens"), Sound("other opens") };
        sounds.doorClosingSounds = new[] { Sound("girl closes"), Sound("warden closes"), Sound("other closes") };
        sounds.PlayDoorSounds(DoorSounds.DoorEvent.close, DoorSounds.WhoisOpeningTheDoor.warden);
        Assert.Equal("warden closes", sounds.audio.clip.name);
        sounds.PlayDoorSounds(DoorSounds.DoorEvent.open, DoorSounds.WhoisOpeningTheDoor.player);
        Assert.True(sounds.audio.isPlaying && sounds.audio.clip.name == "girl opens");
    }
}
