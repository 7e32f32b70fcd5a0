/*
 * Tests the game's drug, panic, fog, music and sound-wave behaviour by building small scenes in
 * code and stepping the engine frame by frame. Helpers at the top create objects, placed colliders
 * and ten-second clips, and build rigs: a player with its camera effects, drug controllers with
 * ambient music, a panic trigger with a warden, fog areas, and sound zones. Each test builds one
 * rig inside Host.Build. It then alternates Host.Step or Host.StepUntil with changes to player
 * state, positions or keys, and asserts on component fields, shader values and which AudioSources
 * are playing. Sounds are identified only by their clip names, through Playing.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Drug and panic effects, fog, music and sound waves (J18, J19, J20).
public class EffectTests : EngineTest
{
    /// <summary>
    /// Each name in clips adds one more AudioSource holding a clip of that name, so a zone made
    /// with "birds" and "wind" has two sources.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", params string[] clips)
    {
        GameObject go = new GameObject(name) { tag = tag };
        // Local position is zeroed after parenting, so a child sits on its parent's origin and an
        // unparented object sits at the world origin.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        foreach (string clip in clips) go.AddComponent<AudioSource>().clip = Clip(clip);
        return go;
    }
    static GameObject Place(string name, Vector3 at, Vector3 box = default(Vector3))
    {
        GameObject go = Make(name);
        go.transform.position = at;
        // With the default box of zero, no collider is added and the object is only a position
        // marker.
        if (box != Vector3.zero) go.AddComponent<BoxCollider>().size = box;
        return go;
    }
    /// <summary>
    /// Each clip has 441000 mono samples at 44100 Hz, which is 10 seconds, longer than any test
    /// runs a sound.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 441000, 1, 44100, false, false); }
    /// <summary>
    /// Returns the first source both playing and holding the named clip, or null if there is none;
    /// tests assert null to show that a sound has stopped.
    /// </summary>
    static AudioSource Playing(Component owner, string clip) { return owner.GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == clip); }
    /// <summary>
    /// Keeps x and forces y to 1, the player's starting height, so only the distance along z
    /// changes.
    /// </summary>
    static void Walk(GameObject player, float z) { player.transform.position = new Vector3(player.transform.position.x, 1f, z); }

    // The player as its prefab joins it: the girl model, and the main camera with its image effects.
    static GameObject Player(float drugLevel = 1f)
    {
        GameObject player = Make("Player", null, "Player");
        // Puts the player at (0, 1, 0); the distance figures in the panic and fog tests are
        // measured from here.
        player.transform.position = Vector3.up;
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerState>().currentDrugLevel = drugLevel;
        player.AddComponent<Hide>();
        // The girl's animation has one two-second clip named girl_dizzy; the level-three test
        // reads this state's weight.
        Make("Girl", player.transform, "Girl").AddComponent<Animation>().AddClip(new AnimationClip { length = 2f }, "girl_dizzy");
        GameObject camera = Make("Main Camera", player.transform, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        // BlackScreen starts disabled so that the blackout test can see it become enabled.
        camera.AddComponent<BlackScreen>().enabled = false;
        camera.AddComponent<VortexEffect>();
        camera.AddComponent<BlurryMovement>();
        camera.AddComponent<Vignetting>();
        return player;
    }

    // The drug effects as the level joins them: controllers under the player, the ambient music beside it.
    static EffectController Drugged(float level)
    {
        GameObject player = Player(level);
        player.AddComponent<HideController>();
        // GetComponentInChildren finds the Girl's Animation, the only Animation on the player at
        // this point, and hands it to the dizziness handler.
        Make("Dizzyness animation control", player.transform).AddComponent<DizzyAnimationHandler>().girlAnim = player.GetComponentInChildren<Animation>();
        // An empty marker object. GameObject.Find returns only active objects, so the tests use
        // Find on this name to check whether the blinding effect is switched on.
        Make("Blinding Effect Controller", player.transform);
        EffectController fx = player.AddComponent<EffectController>();
        fx.drugLevel1 = Clip("drug1"); fx.drugLevel2 = Clip("drug2"); fx.drugLevel3 = Clip("drug3");
        // The ambient music has one sound per drug clip with half-second fades, so the tests can
        // check which drug level's clip is playing.
        Music("AmbientSoundManager", Sound(fx.drugLevel1, 0.5f), Sound(fx.drugLevel2, 0.5f), Sound(fx.drugLevel3, 0.5f));
        fx.vortexSpeed1 = 1f; fx.vortexSpeed2 = 2f; fx.vortexSpeed3 = 3f; fx.vortexEffect3 = 0.3f;
        fx.dizzynessWeight2 = 0.5f; fx.dizzynessWeight3 = 0.9f;
        // Level two's random-dizziness bounds are 100, while level three's and the duration bounds
        // are 1. The tests expect a level-three spell to start and end within 60 steps each.
        fx.randomDizzyness2Lower = fx.randomDizzyness2Upper = 100f;
        fx.randomDizzyness3Lower = fx.randomDizzyness3Upper = fx.randomDizzynessDurationLower = fx.randomDizzynessDurationUpper = 1f;
        return fx;
    }

    static SoundManager Music(string name, params SoundManager.Sound[] sounds)
    {
        // Gives the manager two AudioSources, both holding a clip named "none", before its sound
        // list is set.
        SoundManager music = Make(name, null, "Untagged", "none", "none").AddComponent<SoundManager>();
        music.soundList = sounds;
        return music;
    }
    /// <summary>
    /// Every sound peaks at 0.8, the volume the SoundManager test expects after a fade-in
    /// completes.
    /// </summary>
    static SoundManager.Sound Sound(AudioClip clip, float fade) { return new SoundManager.Sound { clip = clip, maxVolume = 0.8f, fadeInDuration = fade, fadeOutDuration = fade }; }

    [Fact]
    public void DrugLevelThreeTurnsOnEveryEffectSwirlsAndBringsDizzySpells()
    {
        EffectController fx = null;
        Host.Build(() => fx = Drugged(3));
        Host.Step(2);
        VortexEffect twirl = Camera.main.GetComponent<VortexEffect>();
        Assert.True(twirl.enabled && GameObject.Find("Blinding Effect Controller") && Camera.main.GetComponent<MotionBlur>().enabled && Camera.main.GetComponent<BlurryMovement>().enabled);
        Assert.NotNull(Playing(GameObject.Find("AmbientSoundManager").transform, "drug3"));
        // The swirl shader's material is reached through ImageEffectBase's non-public instance
        // property "material", so the test can read the _Angle value the effect wrote.
        Material swirl = (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(twirl);
        // Expected angle is angle × (1 + 9 × 0.3) × sin(time × 3) × 0.2, that is angle × 3.7 ×
        // sin(3t) × 0.2. Here 0.3 is vortexEffect3 and 3 is vortexSpeed3.
        Assert.Equal(twirl.angle * (1f + 9f * 0.3f) * Mathf.Sin(Time.time * 3f) * 0.2f, swirl.GetFloat("_Angle"), 4);

        GameObject dizzy = fx.transform.FindChild("Dizzyness animation control").gameObject;
        Assert.False(dizzy.activeSelf);
        Assert.True(Host.StepUntil(() => dizzy.activeSelf, 60));
        Host.Step(1);
        // The weight is 0.9, matching dizzynessWeight3 from Drugged, one step after the spell
        // starts.
        Assert.Equal(0.9f, GameObject.Find("Girl").animation["girl_dizzy"].weight);
        Assert.True(Host.StepUntil(() => !dizzy.activeSelf, 60));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EachLevelReachedInsideASceneAddsItsEffectsOnceButNotWhileCaught()
    {
        EffectController fx = null;
        Host.Build(() => fx = Drugged(0));
        PlayerState state = PlayerState.Instance;
        VortexEffect twirl = Camera.main.GetComponent<VortexEffect>();
        MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
        // While the state is caught, raising the drug level is expected to switch nothing on; the
        // effects should appear only once the state returns to normal.
        state.currentState = PlayerState.State.caught;
        Host.Step(2);
        state.currentDrugLevel = 1;
        Host.Step(2);
        Assert.False(twirl.enabled || blur.enabled || GameObject.Find("Blinding Effect Controller"));
        state.currentState = PlayerState.State.normal;
        Host.Step(2);
        Assert.True(twirl.enabled && GameObject.Find("Blinding Effect Controller") && !blur.enabled);
        Assert.Equal(1f, twirl.speed);
        Assert.NotNull(Playing(GameObject.Find("AmbientSoundManager").transform, "drug1"));
        // After the test disables the vortex, two more steps at the same level must leave it off,
        // showing each level's effects are applied once rather than every frame.
        twirl.enabled = false;
        Host.Step(2);
        Assert.False(twirl.enabled);

        state.currentDrugLevel = 2;
        Host.Step(30);
        Assert.True(twirl.enabled && blur.enabled);
        Assert.Equal(2f, twirl.speed);
        GameObject dizzy = fx.transform.FindChild("Dizzyness animation control").gameObject;
        // The handler's weight, 0.5, comes from dizzynessWeight2.
        Assert.Equal(0.5f, dizzy.GetComponent<DizzyAnimationHandler>().dizzyWeight);
        Assert.NotNull(Playing(GameObject.Find("AmbientSoundManager").transform, "drug2"));
        state.currentDrugLevel = 3;
        Assert.True(Host.StepUntil(() => dizzy.activeSelf, 60));
    }

    [Fact]
    public void WalkingAfterLongSneakingBlacksOutUnlessAWardenIsNear()
    {
        EffectController fx = null;
        Host.Build(() => fx = Drugged(2));
        // With probability at 1, the first pass of the loop expects the blackout.
        fx.probability = 1;
        BlackScreen black = Camera.main.GetComponent<BlackScreen>();
        // Pass 0 has no wardens and expects the black screen on the first walking step. Pass 1
        // adds a warden to HideController's list first and expects no blackout.
        for (int near = 0; near < 2; near++)
        {
            PlayerState.Instance.currentMovement = PlayerState.MovementState.sneak;
            Host.Step(160);
            PlayerState.Instance.currentMovement = PlayerState.MovementState.walk;
            Host.Step(1);
            Assert.Equal(near == 0, black.enabled);
            // Whether or not it fired, the black screen must be off again within 160 steps before
            // the next pass starts.
            Assert.True(Host.StepUntil(() => !black.enabled, 160));
            // Make places the warden at the world origin, one unit below the player.
            fx.GetComponent<HideController>().listOfWardens.Add(Make("Warden"));
        }
    }

    [Fact]
    public void BlurryMovementRampsTheBlurUpThenDownAfterATurn()
    {
        Host.Build(() => Player());
        MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
        float start = blur.blurAmount;
        Host.Step(25);
        float top = blur.blurAmount;
        // Only the player rig is built, and the blur must rise by more than 0.5 within 25 steps
        // and then fall during the next 25.
        Assert.True(top > start + 0.5f);
        Host.Step(25);
        Assert.True(blur.blurAmount < top);
    }

    // The panic trigger around the player ("Effect tester"), its alarm sources, the game state and
    // a warden as far as the trigger reads it (its AI left off, its state set by the test).
    static PanicMode Panic(out BehaviorRunner warden, float z)
    {
        // The tester is a child of the player and carries one AudioSource with a clip named
        // "none"; the panic clips are played through that source.
        GameObject tester = Make("Effect tester", Player().transform, "Untagged", "none");
        SphereCollider sphere = tester.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        // A warden counts as near inside this 10-unit radius. The tests place it at 5 or 8 to be
        // inside and at 30 to be outside.
        sphere.radius = 10f;
        PanicMode panic = tester.AddComponent<PanicMode>();
        panic.panicStartSound = Clip("start"); panic.panicSound = Clip("panic"); panic.panicEndSound = Clip("end");
        // StartSound begins with a placeholder clip; the investigating test expects it to be
        // swapped for "start". EndSound already holds "end".
        Make("StartSound", null, "Untagged", "none");
        Make("EndSound", null, "Untagged", "end");
        Make("_GameState").AddComponent<GameState>();
        warden = Place("Warden", new Vector3(0f, 1f, z)).AddComponent<BehaviorRunner>();
        warden.tag = "Warden";
        // The warden's AI is disabled so its state changes only when a test assigns it.
        warden.enabled = false;
        warden.gameObject.AddComponent<CharacterController>();
        return panic;
    }

    [Fact]
    public void AWardenNearRaisesTheVignetteAHuntAddsTheAlarmAndLeavingCalmsBoth()
    {
        PanicMode panic = null; BehaviorRunner warden = null;
        Host.Build(() => panic = Panic(out warden, 30f));
        Vignetting vig = Camera.main.GetComponent<Vignetting>();
        // One step passes with the warden outside the trigger before it walks in to z = 5, five
        // units from the player.
        Host.Step(1);
        Walk(warden.gameObject, 5f);
        Host.Step(2);
        // At distance 5 the expected vignette intensity is 5 × 6.8 / 5.2 ≈ 6.538.
        Assert.Equal(5f * 6.8f / 5.2f, vig.intensity, 3);

        warden.state = BehaviorRunner.AIState.hunting;
        GameState.Instance.enemiesSeeingPlayer = 1;
        // Hunting alone is not all the test sets: it also counts one enemy seeing the player, then
        // expects the alarm flag and a vignette above maxVignette.
        Assert.True(Host.StepUntil(() => panic.soundPlayed && vig.intensity > panic.maxVignette, 60));
        Assert.True(Playing(panic, "panic").loop);

        GameState.Instance.enemiesSeeingPlayer = 0;
        Host.Step(1);
        // Moving to z = 30 takes the warden out of the 10-unit trigger. The test expects EndSound
        // to start, then the alarm, its flag and EndSound to stop, and the vignette to fall below
        // 4.5.
        Walk(warden.gameObject, 30f);
        Host.Step(5);
        Assert.True(GameObject.Find("EndSound").audio.isPlaying);
        Assert.True(Host.StepUntil(() => !panic.audio.isPlaying && !panic.soundPlayed && vig.intensity < 4.5f, 100));
        Assert.False(GameObject.Find("EndSound").audio.isPlaying);
    }

    [Fact]
    public void AnInvestigatingWardenFadesInTheStartSoundAndTheFullVignette()
    {
        PanicMode panic = null; BehaviorRunner warden = null;
        // The state is set inside Build, so the warden is already investigating when the first
        // step finds it eight units away.
        Host.Build(() => { panic = Panic(out warden, 8f); warden.state = BehaviorRunner.AIState.investigatingSound; });
        Host.Step(1);
        AudioSource start = GameObject.Find("StartSound").audio;
        // The start sound begins silent after one step and must fade up to startSoundVolume while
        // the vignette passes maxVignette.
        Assert.Equal(0f, start.volume);
        Assert.True(Host.StepUntil(() => start.volume >= panic.startSoundVolume && Camera.main.GetComponent<Vignetting>().intensity > panic.maxVignette, 100));
        Assert.Equal("start", start.clip.name);
        Assert.True(start.isPlaying);
    }

    [Fact]
    public void RedScreenFlashesByTheWardensDistanceUntilZIsHeld()
    {
        GUITexture red = null; BehaviorRunner warden = null;
        // RedScreen is added to the panic trigger object and is given the GUITexture it tints.
        Host.Build(() => { red = Make("Red").AddComponent<GUITexture>(); Panic(out warden, 5f).gameObject.AddComponent<RedScreen>().red = red; });
        Host.Step(2);
        // At the warden's starting distance of 5 the red alpha is expected to hold at 0.2.
        Assert.Equal(0.2f, red.color.a, 3);
        Walk(warden.gameObject, 2f);
        // At distance 2 the alpha is expected to flash, reaching 0 and then 0.35.
        Assert.True(Host.StepUntil(() => red.color.a == 0f, 30) && Host.StepUntil(() => red.color.a == 0.35f, 30));
        // Holding Z for 60 steps is expected to stop the distance rule, so back at distance 5 the
        // alpha is no longer 0.2.
        Host.SetKey(KeyCode.Z, true);
        Host.Step(60);
        Walk(warden.gameObject, 5f);
        Host.Step(2);
        Assert.NotEqual(0.2f, red.color.a, 3);
    }

    /// <summary>
    /// Records the fog density in effect while its camera renders, to be compared with the global
    /// setting outside rendering.
    /// </summary>
    class FogProbe : MonoBehaviour { public float seen; void OnPreRender() { seen = RenderSettings.fogDensity; } }

    // The hallway, a balcony beside it and one reached through the portal, with their fog markers;
    // the player's FogChanger, the cameras' fog effects (the portal camera as SinglePortal tags it).
    static FogChanger Fog(float z)
    {
        // The global density is fixed at 0.04 before building; the fog test asserts it is still
        // 0.04 after the cameras have rendered with their own density.
        RenderSettings.fogDensity = 0.04f;
        GameObject player = Player();
        Walk(player, z);
        FogChanger fog = player.AddComponent<FogChanger>();
        fog.dotThreshold = 0.5f; fog.speed = 0.01f; fog.globalFogSpeed = 1f;
        // The portal camera is created here and the main camera comes from the player; each gets a
        // Camera if it lacks one, plus two GlobalFog effects, a CameraRenderSetting and a probe.
        foreach (GameObject camera in new[] { Make("Portal Camera", null, "PortalCamera"), player.GetComponentInChildren<Camera>().gameObject })
        {
            if (!camera.camera) camera.AddComponent<Camera>();
            camera.AddComponent<GlobalFog>(); camera.AddComponent<GlobalFog>(); camera.AddComponent<CameraRenderSetting>(); camera.AddComponent<FogProbe>();
        }
        InitializePlayerForFog markers = Make("Fog markers").AddComponent<InitializePlayerForFog>();
        // The House marker is at the origin and Outdoor is 10 units along z. The portal copies are
        // the same markers shifted 50 units along x.
        markers.house = Place("House", Vector3.zero); markers.outdoor = Place("Outdoor", new Vector3(0f, 0f, 10f));
        markers.house_portal = Place("House portal", new Vector3(50f, 0f, 0f)); markers.outdoor_portal = Place("Outdoor portal", new Vector3(50f, 0f, 10f));
        FogAreaActivator areas = Make("Fog areas").AddComponent<FogAreaActivator>();
        // Box colliders centred at y = -0.1 with height 0.2 span y -0.2 to 0. The balcony covers x
        // -10..10 and z 0..10, the portal balcony the same z range at x 40..60, and the hallway z
        // -20..0.
        areas.balconyArea = Place("Balcony", new Vector3(0f, -0.1f, 5f), new Vector3(20f, 0.2f, 10f));
        areas.balconyArea_fromPortal = Place("Portal balcony", new Vector3(50f, -0.1f, 5f), new Vector3(20f, 0.2f, 10f));
        Place("Hallway", new Vector3(0f, -0.1f, -10f), new Vector3(20f, 0.2f, 20f));
        return fog;
    }

    [Fact]
    public void OnTheBalconyLookingOutThinsTheSceneFogLookingBackThickensItAndTheHallwayStopsIt()
    {
        FogChanger fog = null;
        // At z = 3 the player stands on the balcony.
        Host.Build(() => fog = Fog(3f));
        Host.Step(21);
        CameraRenderSetting scene = Camera.main.GetComponent<CameraRenderSetting>();
        GlobalFog[] global = Camera.main.GetComponents<GlobalFog>();
        Assert.True(fog.enabled && global[0].enabled && global[1].globalDensity >= 1.4f && scene.defaultFogDensity < 0.035f);
        Assert.Equal(100f, Camera.main.farClipPlane);
        // √10 is the distance from the player at (0, 1, 3) to the House marker at the origin, so
        // the expected start distance is about 53.162.
        Assert.Equal(Mathf.Sqrt(10f) + 50f, global[1].startDistance, 3);
        // During rendering the main camera sees the scene's default density, while the global
        // value read afterwards is still 0.04.
        Assert.Equal(scene.defaultFogDensity, Camera.main.GetComponent<FogProbe>().seen);
        Assert.Equal(0.04f, RenderSettings.fogDensity);

        float thin = scene.defaultFogDensity;
        Walk(fog.gameObject, 8f);
        // A yaw of 180 degrees turns the player to face −z, back toward the house, which should
        // thicken the fog and cut the far clip to 24.
        fog.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.Step(20);
        Assert.Equal(24f, Camera.main.farClipPlane);
        Assert.True(scene.defaultFogDensity > thin);
        // z = −5 is in the hallway, where the changer and both GlobalFog effects are expected to
        // switch off.
        Walk(fog.gameObject, -5f);
        Host.Step(1);
        Assert.False(fog.enabled || global[0].enabled || global[1].enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ThePortalBalconyGivesThePortalCameraTheMainCamerasGlobalFog()
    {
        FogChanger fog = null;
        // The player starts in the hallway, so fog is expected to be off until it moves to (50, 1,
        // 3) on the portal balcony.
        Host.Build(() => fog = Fog(-5f));
        Host.Step(2);
        Assert.False(fog.enabled);
        fog.transform.position = new Vector3(50f, 1f, 3f);
        Host.Step(20);
        GameObject portal = GameObject.FindWithTag("PortalCamera");
        GlobalFog[] main = Camera.main.GetComponents<GlobalFog>(), copy = portal.GetComponents<GlobalFog>();
        Assert.True(fog.enabled && fog.isForPortalCameraUse && copy[0].enabled && copy[0].globalDensity == main[0].globalDensity);
        // The player is √10 from the House portal marker at (50, 0, 0), and the portal camera's
        // start distance is expected to be that plus 70, about 73.162.
        Assert.Equal(Mathf.Sqrt(10f) + 70f, copy[1].startDistance, 3);
        Assert.False(portal.GetComponent<CameraRenderSetting>().defaultFog);
        Assert.Equal(100f, portal.camera.farClipPlane);
    }

    [Fact]
    public void FogDensityTintsEveryFogParticleOnceChanged()
    {
        ParticleAnimator mist = null; FogDensity density = null;
        // The mist carries the FogParticle tag, which FogDensity is expected to use to find the
        // particles it tints.
        Host.Build(() => { mist = Make("Mist", null, "FogParticle").AddComponent<ParticleAnimator>(); density = Make("Fog").AddComponent<FogDensity>(); });
        density.fogColor = Color.red;
        density.alphaSlpiderValue = 0.3f;
        Host.Step(1);
        // Setting colour and alpha alone changes nothing; the particles are tinted only after
        // fogDensityChanged is set.
        Assert.Equal(default(Color), mist.colorAnimation[0]);
        density.fogDensityChanged = true;
        Host.Step(1);
        Assert.Equal(new Color(1f, 0f, 0f, 0.3f), mist.colorAnimation[0]);
    }

    [Fact]
    public void SoundManagerFadesAMusicInToFullThenCrossfadesToTheNextAndPlaysAZeroFadeAtOnce()
    {
        SoundManager music = null;
        Host.Build(() => music = Music("SoundManager", Sound(Clip("hall"), 1f), Sound(Clip("yard"), 1f), Sound(Clip("alarm"), 0f)));
        Host.Step(1);
        music.PlaySound("hall");
        Host.Step(55);
        Assert.Equal(0.8f, Playing(music, "hall").volume);
        music.PlaySound("yard");
        Host.Step(25);
        // Halfway through a one-second crossfade, the outgoing and incoming music are each
        // expected near 0.4, half the 0.8 peak.
        Assert.Equal(0.4f, Playing(music, "hall").volume, 1);
        Assert.Equal(0.4f, Playing(music, "yard").volume, 1);
        Host.Step(30);
        Assert.Null(Playing(music, "hall"));
        Assert.Equal(0.8f, Playing(music, "yard").volume);

        // The alarm sound has a zero fade, so it is expected to be at full 0.8 after a single
        // step.
        music.PlaySound("alarm");
        Host.Step(1);
        Assert.Equal(0.8f, Playing(music, "alarm").volume);
    }

    static T Zone<T>(GameObject player, params string[] clips) where T : Component
    {
        // The player starts at z = −10. The zone's 4-unit trigger box at the origin spans −2..2,
        // so walking to z = 0 enters it and walking back to −10 leaves it.
        Walk(player, -10f);
        GameObject zone = Make("Zone", null, "Untagged", clips);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 4f, 4f);
        return zone.AddComponent<T>();
    }

    [Fact]
    public void SoundTriggerFadesItsSoundsInWhenThePlayerEntersAndOutOnTheNextEntry()
    {
        GameObject player = null; SoundTrigger zone = null;
        Host.Build(() => { zone = Zone<SoundTrigger>(player = Player(), "birds", "wind"); zone.fadeInDuration = zone.fadeOutDuration = 1f; });
        for (int entry = 0; entry < 2; entry++)
        {
            Host.Step(1);
            Walk(player, 0f);
            Host.Step(25);
            // On the first entry the sounds are halfway up a one-second fade-in; on the second
            // entry they are halfway down the fade-out, and after it birds must have stopped.
            Assert.Equal(0.5f, Playing(zone, "birds").volume, 1);
            Assert.Equal(0.5f, Playing(zone, "wind").volume, 1);
            Host.Step(30);
            Walk(player, -10f);
        }
        Assert.Null(Playing(zone, "birds"));
    }

    [Fact]
    public void ASoundTriggerWithNoFadesPlaysAtFullVolumeOnTheThirdEntry()
    {
        GameObject player = null; SoundTrigger zone = null;
        Host.Build(() => zone = Zone<SoundTrigger>(player = Player(), "birds"));
        for (int entry = 0; entry < 3; entry++) { Host.Step(1); Walk(player, 0f); Host.Step(2); Walk(player, -10f); }
        Assert.Equal(1f, Playing(zone, "birds").volume);
    }

    [Fact]
    public void ThreeDSoundTriggerPlaysAClipOnEntryWithoutCuttingOneOff()
    {
        GameObject player = null; ThreeDSoundTrigger zone = null;
        Host.Build(() => { zone = Zone<ThreeDSoundTrigger>(player = Player(), "none"); zone.sounds = new[] { Clip("creak") }; });
        Host.Step(1);
        Walk(player, 0f);
        Host.Step(25);
        Walk(player, -10f);
        Host.Step(1);
        Walk(player, 0f);
        Host.Step(1);
        // A playback time above 0.5 after re-entering shows the creak from the first entry kept
        // playing and was not restarted.
        Assert.True(Playing(zone, "creak").time > 0.5f);
    }

    [Fact]
    public void AdaptiveSoundCrossfadesToTheClipOfThePlayersNewState()
    {
        AdaptiveSound music = null;
        Host.Build(() =>
        {
            Player();
            music = Make("Music", null, "Untagged", "calm", "none").AddComponent<AdaptiveSound>();
            // Hiding maps to "tense" with a one-second crossfade; looking maps to "alarm" with no
            // duration set, and the test expects it at full volume after one step.
            music.stateSounds = new[] { new AdaptiveSound.StateSound { state = PlayerState.State.hiding, sound = Clip("tense"), duration = 1f },
                new AdaptiveSound.StateSound { state = PlayerState.State.looking, sound = Clip("alarm") } };
        });
        Host.Step(1);
        // Before any state change, the first source's "calm" clip plays at full volume.
        Assert.Equal(1f, Playing(music, "calm").volume);
        PlayerState.Instance.currentState = PlayerState.State.hiding;
        Host.Step(26);
        Assert.Equal(0.5f, Playing(music, "calm").volume, 1);
        Assert.Equal(0.5f, Playing(music, "tense").volume, 1);
        Host.Step(30);
        Assert.Null(Playing(music, "calm"));
        Assert.True(Playing(music, "tense").volume > 0.95f);
        PlayerState.Instance.currentState = PlayerState.State.looking;
        Host.Step(1);
        Assert.Equal(1f, Playing(music, "alarm").volume);
    }

    [Fact]
    public void EachWardenStepSpawnsARingThatGrowsAndGoes()
    {
        Animation walk = null;
        Host.Build(() =>
        {
            Player();
            GameObject ring = Make("Visual Sound Wave");
            ring.AddComponent<MeshRenderer>();
            ring.AddComponent<VisualSoundWave>();
            // The ring is registered under this resource path, which the emitter is expected to
            // load as the wave to spawn.
            Host.RegisterResource("_Prefabs/Sound Visualization/Visual Sound Wave", ring);
            GameObject warden = Place("Warden", new Vector3(3f, 0f, 0f));
            warden.AddComponent<BehaviorRunner>().enabled = false;
            warden.AddComponent<WardenSounds>();
            warden.AddComponent<WardenVisualSoundwaveEmitter>();
            GameObject model = Make("Model", warden.transform);
            model.AddComponent<WardenAnimationEventCalls>();
            AnimationClip clip = new AnimationClip { length = 1f, wrapMode = WrapMode.Loop };
            // A looping one-second walk clip fires FootStep halfway through each cycle, and each
            // cycle should spawn one wave at the warden.
            clip.AddEvent(new AnimationEvent { functionName = "FootStep", time = 0.5f });
            (walk = model.AddComponent<Animation>()).AddClip(clip, "walk");
        });
        walk.Play("walk");
        Assert.True(Host.StepUntil(() => GameObject.Find("Sound Wave"), 30));
        GameObject wave = GameObject.Find("Sound Wave");
        Assert.Equal("Sound Wave Manager", wave.transform.parent.name);
        // The wave appears at the warden's position, (3, 0, 0), parented under an object named
        // "Sound Wave Manager".
        Assert.Equal(new Vector3(3f, 0f, 0f), wave.transform.position);
        Host.Step(1);
        Assert.Equal(Vector3.one * 16f, wave.transform.localScale);
        float t = wave.renderer.material.GetFloat("_t");
        Host.Step(10);
        Assert.True(wave.renderer.material.GetFloat("_t") > t);
        // The first wave must be destroyed within 60 steps and a new one must appear within the
        // next 30, on a later footstep.
        Assert.True(Host.StepUntil(() => !wave, 60) && Host.StepUntil(() => GameObject.Find("Sound Wave"), 30));
        Assert.Empty(Host.Errors);
    }
}
