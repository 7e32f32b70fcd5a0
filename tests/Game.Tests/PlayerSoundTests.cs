using System.Linq;
using UnityEngine;
using Xunit;
using static PlayerTests;
using Floors = GlobalAIHearingParams.FloorType;

/// <summary>J06 player sounds: footsteps, breathing, walk/run sound gates, objects that land with a noise.</summary>
public class PlayerSoundTests : EngineTest
{
    /// <summary>The scene's hearing parameters and a warden with just its hearing.</summary>
    internal static WardenHearing Warden(Vector3 at)
    {
        if (!GameObject.Find("Global AI Hearing Parameters"))
            new GameObject("Global AI Hearing Parameters").AddComponent<GlobalAIHearingParams>();
        GameObject warden = new GameObject("Warden") { tag = "Warden" };
        warden.transform.position = at;
        return warden.AddComponent<WardenHearing>();
    }

    static GameObject player;
    static FloorSoundProperties floor;

    static WardenHearing Level(Floors type, Vector3 wardenAt)
    {
        WardenHearing warden = null;
        Host.Build(() =>
        {
            floor = Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), type).GetComponent<FloorSoundProperties>();
            player = Player(Vector3.zero);
            player.AddComponent<AudioSource>();
            PlayerFootstepSoundwaveEmitter steps = player.AddComponent<PlayerFootstepSoundwaveEmitter>();
            steps.footstepsWalk = Sound("walk", 4f);
            steps.footstepsSneak = Sound("sneak", 4f);
            steps.footstepRunClipsCarpet = new[] { Sound("run carpet") };
            steps.footstepRunClipsStone = new[] { Sound("run stone") };
            steps.footstepRunClipsWood = new[] { Sound("run wood") };
            warden = Warden(wardenAt);
        });
        Host.Step(1);
        return warden;
    }

    [Fact]
    public void StepsAreHeardByWardensInRangeOfTheMovementAndFloor()
    {
        WardenHearing warden = Level(Floors.stone, new Vector3(10f, 0f, 0f));
        Assert.False(warden.NewSound);
        Host.SetAxis("Vertical", 1f);
        Host.Step(5);
        Assert.True(warden.NewSound);
        Assert.Equal(new Vector3(0f, 1f, player.transform.position.z), warden.LastHeardPosition);
        Assert.Equal("walk", player.audio.clip.name);
        Assert.True(player.audio.isPlaying);

        Host.SetButton("Sneak", true);
        Host.Step(2);
        warden.ConsumeNewSound();
        Host.Step(20);
        Assert.False(warden.NewSound);
        Assert.Equal("sneak", player.audio.clip.name);

        Host.SetButton("Sneak", false);
        floor.floorType = Floors.carpet;
        Host.Step(2);
        warden.ConsumeNewSound();
        Host.Step(20);
        Assert.False(warden.NewSound);

        floor.floorType = Floors.wood;
        Host.SetButton("Run", true);
        Host.Step(20);
        Assert.True(warden.NewSound);
        Assert.NotNull(Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip && s.clip.name == "run wood" && s.isPlaying));
        Assert.Null(player.audio.clip);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void IdleStepsAreNotHeardAndTheStepLoopFadesOut()
    {
        WardenHearing warden = Level(Floors.stone, new Vector3(2f, 0f, 0f));
        Host.Step(20);
        Assert.False(warden.NewSound);
        Host.SetAxis("Vertical", 1f);
        Host.Step(2);
        Host.SetAxis("Vertical", 0f);
        Host.Step(25);
        Assert.False(player.audio.isPlaying);
        Assert.Null(player.audio.clip);
    }

    [Fact]
    public void AFootstepEventPlaysTheModelsStepSound()
    {
        GameObject model = new GameObject("Girl");
        AudioSource source = model.AddComponent<AudioSource>();
        source.clip = Sound("step");
        model.AddComponent<FootStepsPlayer>();
        AnimationClip walk = Clip(1f);
        walk.AddEvent(new AnimationEvent { functionName = "PlayStepSound", time = 0.5f, floatParameter = 1f });
        model.AddComponent<Animation>().AddClip(walk, "walk");
        model.animation.Play("walk");
        Host.Step(20);
        Assert.False(source.isPlaying);
        Host.Step(10);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void ALiftedObjectThatLandsMakesANoiseScaledByTheFloor()
    {
        WardenHearing near = null, far = null;
        GameObject box = null, ground = null;
        Host.Build(() =>
        {
            ground = Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), Floors.stone);
            box = new GameObject("Box");
            box.transform.position = new Vector3(0f, 0.25f, 0f);
            box.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            box.AddComponent<Rigidbody>();
            box.AddComponent<EmitSoundsOnHitFloor>();
            near = Warden(new Vector3(2.5f, 0f, 0f));
            far = Warden(new Vector3(3f, 0f, 0f));
        });
        Host.Step(1);
        Host.SetMouseButton(1, true);
        Host.Step(1);
        Host.SetMouseButton(1, false);
        Assert.Equal(3.25f, box.transform.position.y);
        box.transform.position = new Vector3(0f, 0.25f, 0f);
        Host.Collide(box.collider, ground.collider, Vector3.down * 7f);
        Assert.True(near.NewSound);
        Assert.Equal(new Vector3(0f, 1f, 0f), near.LastHeardPosition);
        Assert.False(far.NewSound);
        Assert.Empty(Host.Errors);

        Object.DestroyImmediate(ground.GetComponent<FloorSoundProperties>());
        Host.Collide(box.collider, ground.collider, Vector3.down);
        Assert.Single(Host.Errors);
    }

    [Fact]
    public void BreathingFollowsTheMovementAndMutesWhileLooking()
    {
        AudioSource breath = null;
        Host.Build(() =>
        {
            Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), Floors.wood);
            player = Player(Vector3.zero);
            new GameObject("Effect tester").AddComponent<PanicMode>().enabled = false;
            GameObject sounds = new GameObject("Breathing sounds");
            breath = sounds.AddComponent<AudioSource>();
            BreathingSounds breathing = sounds.AddComponent<BreathingSounds>();
            breathing.idleBreathingClips = new[] { Sound("idle", 2f) };
            breathing.walkBreathingClips = new[] { Sound("walk", 2f) };
            breathing.sneakBreathingClips = new[] { Sound("sneak", 2f) };
            breathing.runBreathingClips = new[] { Sound("run", 0.5f) };
        });
        Host.Step(1);
        Assert.Equal(player.transform, breath.transform.parent);
        Assert.Equal("idle", breath.clip.name);
        Host.SetAxis("Vertical", 1f);
        Host.Step(10);
        Assert.True(breath.volume < 1f);
        Host.Step(50);
        Assert.Equal("walk", breath.clip.name);
        Assert.True(breath.isPlaying);

        PlayerState.Instance.currentState = PlayerState.State.looking;
        Host.Step(1);
        Assert.False(breath.isPlaying);
        PlayerState.Instance.currentState = PlayerState.State.normal;
        Assert.True(Host.StepUntil(() => breath.isPlaying, 300));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WalkingThroughAGateSwitchesTheAmbientSoundByDirection()
    {
        GameObject manager = null;
        Host.Build(() =>
        {
            Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), Floors.wood);
            player = Player(Vector3.zero);
            manager = new GameObject("SoundManager");
            manager.AddComponent<AudioSource>();
            manager.AddComponent<AudioSource>();
            AudioClip hall = Sound("hall", 60f), corridor = Sound("corridor", 60f);
            manager.AddComponent<SoundManager>().soundList = new[] {
                new SoundManager.Sound { clip = hall, maxVolume = 1f, fadeInDuration = 1f, fadeOutDuration = 1f },
                new SoundManager.Sound { clip = corridor, maxVolume = 1f, fadeInDuration = 1f, fadeOutDuration = 1f } };
            GameObject gate = new GameObject("Gate");
            gate.transform.position = new Vector3(0f, 1f, 3f);
            gate.AddComponent<BoxCollider>().isTrigger = true;
            SoundSwitcher switcher = gate.AddComponent<SoundSwitcher>();
            switcher.soundFromBack = hall;
            switcher.soundFromFront = corridor;
        });
        System.Func<string> playing = () => manager.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).LastOrDefault();
        Host.SetAxis("Vertical", 1f);
        Assert.True(Host.StepUntil(() => playing() != null, 400));
        Assert.Equal("hall", playing());
        Assert.True(player.transform.position.z > 4f);
        Host.SetAxis("Vertical", -1f);
        Assert.True(Host.StepUntil(() => player.transform.position.z < 1.5f, 400));
        Host.Step(100);
        Assert.Equal("corridor", playing());
    }
}
