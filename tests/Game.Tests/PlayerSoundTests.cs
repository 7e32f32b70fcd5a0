/*
 * Checks the sounds the player makes and what wardens hear of them. Wardens are bare WardenHearing
 * objects that share one GlobalAIHearingParams. Each check clears a warden's pending sound and
 * steps frames to see whether a new one arrived, and where. Floor types, movement buttons and axes
 * are varied on the level that PlayerTests builds, and AudioSource clip names show which sound is
 * playing.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayerTests;
using Floors = GlobalAIHearingParams.FloorType;

/// <summary>J06 player sounds: footsteps, breathing, ambient sound gates, objects that land with a noise.</summary>
public class PlayerSoundTests : EngineTest
{
    /// <summary>The scene's hearing parameters and a warden with just its hearing.</summary>
    internal static WardenHearing Warden(Vector3 at)
    {
        // The object is found by name, so several wardens in one scene share one parameters
        // object.
        if (!GameObject.Find("Global AI Hearing Parameters"))
            new GameObject("Global AI Hearing Parameters").AddComponent<GlobalAIHearingParams>();
        GameObject warden = new GameObject("Warden") { tag = "Warden" };
        warden.transform.position = at;
        return warden.AddComponent<WardenHearing>();
    }

    [Fact]
    public void StepsAreHeardByWardensInRangeOfTheMovementAndFloor()
    {
        GameObject player = Level(Floors.stone);
        WardenHearing warden = null;
        Host.Build(() =>
        {
            player.AddComponent<AudioSource>();
            PlayerFootstepSoundwaveEmitter steps = player.AddComponent<PlayerFootstepSoundwaveEmitter>();
            steps.footstepsWalk = Sound("walk", 4f);
            steps.footstepsSneak = Sound("sneak", 4f);
            steps.footstepRunClipsCarpet = steps.footstepRunClipsStone = new[] { Sound("run") };
            steps.footstepRunClipsWood = new[] { Sound("run wood") };
            // With the warden at x 10, it hears walking on stone but not sneaking, it does not
            // hear walking on carpet, and it hears running on wood.
            warden = Warden(new Vector3(10f, 0f, 0f));
        });
        FloorSoundProperties floor = Object.FindObjectOfType<FloorSoundProperties>();
        // Steps two frames so that a sound already in flight can land, clears it, then steps the
        // given frames. The result is true only for a sound made during that window.
        System.Func<int, bool> heard = frames => { Host.Step(2); warden.ConsumeNewSound(); Host.Step(frames); return warden.NewSound; };
        Assert.False(heard(20));
        Host.SetAxis("Vertical", 1f);
        Assert.True(heard(3));
        Assert.Equal(new Vector3(0f, 1f, player.transform.position.z), warden.LastHeardPosition);
        Assert.True(player.audio.isPlaying && player.audio.clip.name == "walk");
        Host.SetButton("Sneak", true);
        Assert.False(heard(20));
        Assert.Equal("sneak", player.audio.clip.name);
        Host.SetButton("Sneak", false);
        floor.floorType = Floors.carpet;
        Assert.False(heard(20));
        floor.floorType = Floors.wood;
        Host.SetButton("Run", true);
        Assert.True(heard(20));
        // The running step plays through an AudioSource other than the player's own, and the
        // player's clip is cleared while running.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip && s.clip.name == "run wood" && s.isPlaying);
        Assert.Null(player.audio.clip);
        Host.SetButton("Run", false);
        // After releasing Run, two frames pass before stopping. Then 25 silent frames and a
        // stopped source show that the steps end with the movement.
        Host.Step(2);
        Host.SetAxis("Vertical", 0f);
        Assert.False(heard(25));
        Assert.False(player.audio.isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AFootstepEventPlaysTheModelsStepSound()
    {
        GameObject model = new GameObject("Girl");
        model.AddComponent<AudioSource>().clip = Sound("step");
        model.AddComponent<FootStepsPlayer>();
        AnimationClip walk = new AnimationClip { length = 1f };
        // The 1 s clip's event at 0.5 s must fire after frame 20 but by frame 30.
        walk.AddEvent(new AnimationEvent { functionName = "PlayStepSound", time = 0.5f, floatParameter = 1f });
        model.AddComponent<Animation>().AddClip(walk, "walk");
        model.animation.Play("walk");
        Host.Step(20);
        Assert.False(model.audio.isPlaying);
        Host.Step(10);
        Assert.True(model.audio.isPlaying);
    }

    [Fact]
    public void ALiftedObjectThatLandsMakesANoiseScaledByTheFloor()
    {
        WardenHearing near = null, far = null;
        GameObject box = null, ground = null;
        Host.Build(() =>
        {
            ground = Floor(new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f), Floors.stone);
            box = Box("Box", new Vector3(0f, 0.5f, 0f));
            box.AddComponent<Rigidbody>();
            box.AddComponent<EmitSoundsOnHitFloor>();
            near = Warden(new Vector3(2.5f, 0f, 0f));
            far = Warden(new Vector3(3f, 0f, 0f));
        });
        Host.Step(1);
        // Holding the right mouse button for one frame lifts the box from y 0.5 to 3.5.
        Host.SetMouseButton(1, true);
        Host.Step(1);
        Assert.Equal(3.5f, box.transform.position.y);
        // The box is put back on the ground before the simulated landing, and the heard point is
        // (0,1,0).
        box.transform.position = new Vector3(0f, 0.5f, 0f);
        // With a downward velocity of 7 on stone, the warden at x 2.5 hears the landing and the
        // one at x 3 does not, so the range at this speed falls between the two.
        Host.Collide(box.collider, ground.collider, Vector3.down * 7f);
        Assert.True(near.NewSound);
        Assert.Equal(new Vector3(0f, 1f, 0f), near.LastHeardPosition);
        Assert.False(far.NewSound);
        Assert.Empty(Host.Errors);
        // Without FloorSoundProperties on the ground, a landing logs exactly one error.
        Object.DestroyImmediate(ground.GetComponent<FloorSoundProperties>());
        Host.Collide(box.collider, ground.collider, Vector3.down);
        Assert.Single(Host.Errors);
    }

    [Fact]
    public void BreathingFollowsTheMovementAndMutesWhileLooking()
    {
        GameObject player = Level();
        AudioSource breath = null;
        Host.Build(() =>
        {
            // PanicMode is present in the scene but disabled.
            new GameObject("Effect tester").AddComponent<PanicMode>().enabled = false;
            GameObject sounds = new GameObject("Breathing sounds");
            breath = sounds.AddComponent<AudioSource>();
            BreathingSounds breathing = sounds.AddComponent<BreathingSounds>();
            breathing.idleBreathingClips = new[] { Sound("idle", 2f) };
            breathing.walkBreathingClips = new[] { Sound("walk", 2f) };
            breathing.sneakBreathingClips = breathing.runBreathingClips = new[] { Sound("other", 2f) };
        });
        Host.Step(1);
        Assert.Equal("idle", breath.clip.name);
        Host.SetAxis("Vertical", 1f);
        Host.Step(10);
        // Within ten frames of walking, the volume drops below 1 while the idle clip is still the
        // one set.
        Assert.True(breath.volume < 1f);
        Host.Step(50);
        Assert.True(breath.isPlaying && breath.clip.name == "walk");
        // The looking state silences breathing within one frame. Once back in normal, breathing
        // resumes within 300 frames.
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
        GameObject player = Level(), manager = null;
        Host.Build(() =>
        {
            manager = new GameObject("SoundManager");
            manager.AddComponent<AudioSource>();
            manager.AddComponent<AudioSource>();
            AudioClip hall = Sound("hall", 60f), corridor = Sound("corridor", 60f);
            // Each list entry fades in and out over 1 s. The two AudioSources on the manager are
            // the ones checked for playing clips.
            manager.AddComponent<SoundManager>().soundList = new[] { hall, corridor }
                .Select(c => new SoundManager.Sound { clip = c, maxVolume = 1f, fadeInDuration = 1f, fadeOutDuration = 1f }).ToArray();
            // The gate is a trigger at z 3, straight ahead of the player.
            SoundSwitcher gate = Box("Gate", new Vector3(0f, 1f, 3f), true).AddComponent<SoundSwitcher>();
            gate.soundFromBack = hall;
            gate.soundFromFront = corridor;
        });
        // Gives the clip name of the last manager source that is playing, or null while none
        // plays.
        System.Func<string> playing = () => manager.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name).LastOrDefault();
        Host.SetAxis("Vertical", 1f);
        // Walking toward +z crosses the gate from its back, so soundFromBack (hall) plays.
        Assert.True(Host.StepUntil(() => playing() != null, 400));
        Assert.Equal("hall", playing());
        Assert.True(player.transform.position.z > 4f);
        Host.SetAxis("Vertical", -1f);
        // Walking back below z 1.5 recrosses it from the front. The 100 extra frames give the 1 s
        // fades time to run before corridor is checked.
        Assert.True(Host.StepUntil(() => player.transform.position.z < 1.5f, 400));
        Host.Step(100);
        Assert.Equal("corridor", playing());
    }
}
