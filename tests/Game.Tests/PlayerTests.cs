using UnityEngine;
using Xunit;

/// <summary>J05 movement and camera, J07 looking at and using things.</summary>
public class PlayerTests : EngineTest
{
    internal static GameObject Child(GameObject parent, string name, Vector3 local = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = local;
        return go;
    }

    internal static AnimationClip Clip(float length) { return new AnimationClip { length = length }; }
    internal static AudioClip Sound(string name, float seconds = 1f) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false, false); }

    /// <summary>A ground tile with its floor type; tagged "Room" with a Room when room is set.</summary>
    internal static GameObject Floor(Vector3 center, Vector3 size, GlobalAIHearingParams.FloorType type, bool room = false)
    {
        GameObject go = new GameObject("Floor") { layer = LayerMask.NameToLayer("Ground") };
        go.transform.position = center;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<FloorSoundProperties>().floorType = type;
        if (room) { go.tag = "Room"; go.AddComponent<Room>(); }
        return go;
    }

    /// <summary>The player as the level prefab joins it: motor, input, stamina, hiding, lean, state, breathing, model and camera.</summary>
    internal static GameObject Player(Vector3 at)
    {
        GameObject player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        player.transform.position = at;
        player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        player.AddComponent<InputController>();
        player.AddComponent<Hide>();
        player.AddComponent<HideController>();
        player.AddComponent<LeanToTheSide>();
        Child(player, "State").AddComponent<PlayerState>();
        Child(player, "Breathing").AddComponent<AudioSource>();
        GameObject girl = Child(player, "Girl");
        girl.tag = "Girl";
        Animation model = girl.AddComponent<Animation>();
        foreach (string lean in new[] { "girl_lean_left", "girl_lean_right" })
            model.AddClip(new AnimationClip { length = 1f, wrapMode = WrapMode.ClampForever }, lean);
        GameObject camera = Child(player, "Main Camera", new Vector3(0f, 1.6f, 0f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<PlayerInteracter>();
        return player;
    }

    static GameObject Level()
    {
        GameObject player = null;
        Host.Build(() =>
        {
            Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), GlobalAIHearingParams.FloorType.wood);
            player = Player(Vector3.zero);
        });
        return player;
    }

    static PlayerState.MovementState Movement { get { return PlayerState.Instance.currentMovement; } }

    [Fact]
    public void AxesWalkSneakAndRunThePlayer()
    {
        GameObject player = Level();
        Host.SetAxis("Vertical", 1f);
        Host.Step(50);
        Assert.Equal(PlayerState.MovementState.walk, Movement);
        Assert.InRange(player.transform.position.z, 0.9f, 1.1f);
        Host.SetButton("Sneak", true);
        Host.Step(2);
        Assert.Equal(PlayerState.MovementState.sneak, Movement);
        Host.SetButton("Sneak", false);
        Host.SetButton("Run", true);
        Host.Step(3);
        Assert.Equal(PlayerState.MovementState.run, Movement);
        Host.SetAxis("Vertical", 0f);
        Host.Step(2);
        Assert.Equal(PlayerState.MovementState.idle, Movement);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RunningDrainsStaminaUntilExhaustedThenItRecovers()
    {
        GameObject player = Level();
        RunController run = player.GetComponent<RunController>();
        run.runTime = 1f;
        run.exhaustionPenalty = 0.5f;
        run.exhaustionSounds.Add(Sound("gasp", 0.2f));
        Host.SetAxis("Vertical", 1f);
        Host.SetButton("Run", true);
        Assert.True(Host.StepUntil(() => !player.GetComponent<CharacterMotor>().movement.canrun, 100));
        Assert.Equal(0f, run.stamina);
        Assert.True(run.busy);
        Host.Step(2);
        Assert.Equal(PlayerState.MovementState.walk, Movement);
        Assert.True(Host.StepUntil(() => Movement == PlayerState.MovementState.run, 100));
        float low = run.stamina;
        Host.SetButton("Run", false);
        Host.Step(50);
        Assert.True(run.stamina > low);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LeanScrubsTheLeanClipByItsAxisLeftWinning()
    {
        GameObject player = Level();
        Animation model = GameObject.FindWithTag("Girl").animation;
        Host.SetAxis("Lean Left", 0.5f);
        Host.SetAxis("Lean Right", 1f);
        Host.Step(1);
        Assert.True(model["girl_lean_left"].enabled);
        Assert.Equal(AnimationBlendMode.Additive, model["girl_lean_left"].blendMode);
        Assert.InRange(model["girl_lean_left"].normalizedTime, 0.5f, 0.53f);
        Assert.False(model["girl_lean_right"].enabled);
        Host.SetAxis("Lean Left", 0f);
        Host.Step(1);
        Assert.False(model["girl_lean_left"].enabled);
        Assert.True(model["girl_lean_right"].enabled);
    }

    [Fact]
    public void MouseTurnsThePlayerAndPitchesTheCameraWithinItsLimits()
    {
        GameObject player = Level();
        Transform camera = Camera.main.transform;
        CameraController look = camera.GetComponent<CameraController>();
        look.maximumY = 30f;
        Host.SetAxis("Mouse X", 1f);
        Host.SetAxis("Mouse Y", 1f);
        Host.Step(5);
        Assert.InRange(player.transform.eulerAngles.y, 74.9f, 75.1f);
        Assert.InRange(Quaternion.Angle(camera.localRotation, Quaternion.AngleAxis(-30f, Vector3.right)), 0f, 0.1f);
        Host.SetAxis("Mouse X", 0f);
        Host.SetAxis("Mouse Y", 0f);
        look.SetAsStartRotation();
        look.ResetAngles();
        Host.Step(1);
        Assert.InRange(Quaternion.Angle(camera.localRotation, Quaternion.AngleAxis(-30f, Vector3.right)), 0f, 0.1f);
        look.axes = CameraController.RotationAxes.CamOnly;
        look.ResetRotation(Vector3.zero);
        Host.SetAxis("Mouse X", 1f);
        Host.Step(20);
        Assert.InRange(Quaternion.Angle(camera.localRotation, Quaternion.identity), 149.9f, 150.1f);
        Assert.InRange(player.transform.eulerAngles.y, 74.9f, 75.1f);
    }

    [Fact]
    public void LockZonesFreeAndLockThePlayersHeight()
    {
        GameObject player = Level();
        InputController input = player.GetComponent<InputController>();
        Host.Build(() =>
        {
            GameObject free = new GameObject("Free");
            free.transform.position = new Vector3(0f, 1f, 0f);
            BoxCollider zone = free.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            free.AddComponent<DeactivatePlayersLockYPosition>();
            GameObject lockZone = new GameObject("Lock");
            lockZone.transform.position = new Vector3(0f, 1f, 10f);
            zone = lockZone.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            lockZone.AddComponent<ActivatePlayersLockYPosition>();
        });
        Host.Step(2);
        Assert.False(input.lockYPosition);
        Floor(new Vector3(0f, 0.4f, 7.5f), new Vector3(2f, 0.2f, 6f), GlobalAIHearingParams.FloorType.wood);
        player.transform.position = new Vector3(0f, 0.5f, 5f);
        Host.Step(2);
        Assert.Equal(0.5f, player.transform.position.y, 3);
        player.transform.position = new Vector3(0f, 0.5f, 10f);
        Host.Step(2);
        Assert.True(input.lockYPosition);
        Assert.Equal(0.048f, player.transform.position.y, 3);
    }

    [Fact]
    public void ForceLookTurnsTheViewBackAndGivesControlBack()
    {
        GameObject player = Level();
        new GameObject("Look").AddComponent<ForceLook>();
        CameraController look = Camera.main.GetComponent<CameraController>();
        Host.SetAxis("Mouse Y", 1f);
        Host.Step(5);
        Host.SetAxis("Mouse Y", 0f);
        Assert.True(Quaternion.Angle(Camera.main.transform.localRotation, Quaternion.identity) > 10f);
        Assert.True(Host.StepUntil(() => !look.enabled, 300));
        Assert.InRange(Time.time, 5f, 5.2f);
        Assert.True(Host.StepUntil(() => look.enabled, 100));
        Assert.Equal(0f, Quaternion.Angle(Camera.main.transform.localRotation, Quaternion.identity));
        Assert.Equal(10f, look.maximumY);
        Host.Step(1);
        Assert.Equal(0f, Quaternion.Angle(Camera.main.transform.localRotation, Quaternion.identity));
    }

    [Fact]
    public void FinishZoneSetsHidingAndTheWinThatTheDebugGuiShows()
    {
        GameObject player = Level();
        PlayerStateGUI gui = Child(player, "Debug").AddComponent<PlayerStateGUI>();
        gui.ShowDebug = true;
        GameObject finish = new GameObject("Finish");
        finish.transform.position = new Vector3(0f, 1f, 3f);
        finish.AddComponent<BoxCollider>().isTrigger = true;
        finish.AddComponent<SetPlayerStateOnTriggerEnter>();
        Host.SetAxis("Vertical", 1f);
        Assert.True(Host.StepUntil(() => gui.win, 200));
        Host.Step(1);
        Assert.Equal(PlayerState.State.hiding, PlayerState.Instance.currentState);
        Assert.Contains("YOU WIN !!!1", Host.Drawn);
        Assert.Contains("hiding", Host.Drawn);
        Assert.True(Host.StepUntil(() => PlayerState.Instance.currentState == PlayerState.State.normal, 300));
        Assert.True(player.transform.position.z > 3.5f);
    }

    [Fact]
    public void HoldDownStopsTheBodyAndNarrowsTheViewUntilReleased()
    {
        GameObject player = Level();
        HoldDown hold = player.AddComponent<HoldDown>();
        hold.CanTurnDegree = 20f;
        CameraController look = Camera.main.GetComponent<CameraController>();
        Host.Step(1);
        hold.holdDown = true;
        Host.Step(1);
        Assert.False(player.GetComponent<CharacterMotor>().enabled);
        Assert.Equal(CameraController.RotationAxes.CamOnly, look.axes);
        Assert.Equal(-20f, look.minimumX);
        Assert.Equal(20f, look.maximumY);
        hold.holdDown = false;
        Host.Step(1);
        Assert.True(player.GetComponent<CharacterMotor>().enabled);
        Assert.Equal(CameraController.RotationAxes.MouseY, look.axes);
        Assert.Equal(150f, look.maximumY);
    }

    [Fact]
    public void JumpFixResetsTheModelOnceTheBoneMovesAfterItsActivateEvent()
    {
        GameObject model = null, bone = null;
        Host.Build(() =>
        {
            model = new GameObject("Warden model");
            model.AddComponent<WardenAnimationEventHandler>().enabled = false;
            bone = Child(model, "Pelvis");
            AnimationJumpFix fix = bone.AddComponent<AnimationJumpFix>();
            AnimationClip clip = Clip(1f);
            clip.AddEvent(new AnimationEvent { functionName = "Activate", time = 0.1f });
            bone.AddComponent<Animation>().AddClip(clip, "Door");
        });
        bone.animation.Play("Door");
        model.transform.localPosition = new Vector3(0f, 0f, 2f);
        Host.Step(10);
        Assert.True(bone.GetComponent<AnimationJumpFix>().jumpFixActive);
        Assert.Equal(2f, model.transform.localPosition.z);
        bone.transform.localPosition = new Vector3(0f, 0f, 1f);
        Host.Step(1);
        Assert.False(bone.GetComponent<AnimationJumpFix>().jumpFixActive);
        Assert.Equal(Vector3.zero, model.transform.localPosition);
    }

    [Fact]
    public void CameraFollowsTheHandsMovement()
    {
        GameObject player = Level();
        GameObject hand = new GameObject("Hand");
        hand.transform.position = new Vector3(5f, 1f, 5f);
        FollowHandTest follow = hand.AddComponent<FollowHandTest>();
        follow.follow = true;
        Host.Step(1);
        Vector3 before = Camera.main.transform.position;
        hand.transform.position += new Vector3(0.5f, 0f, 0f);
        Host.Step(1);
        Assert.Equal(0.5f, Camera.main.transform.position.x - before.x, 3);
        Host.Step(1);
        Assert.Equal(0.5f, Camera.main.transform.position.x - before.x, 3);
    }

    [Fact]
    public void IkBendsTheLimbSoItsEndReachesTheTarget()
    {
        Transform[] bones = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            bones[i] = new GameObject("Bone" + i).transform;
            if (i > 0) { bones[i].parent = bones[i - 1]; bones[i].localPosition = new Vector3(0f, 1f, i == 1 ? 0.3f : 0f); }
        }
        Vector3 target = new Vector3(1f, 0.8f, 0f);
        new IKSimple().Solve(bones, target);
        Assert.InRange(Vector3.Distance(bones[2].position, target), 0f, 0.05f);
    }
}
