using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EffectTests : EngineTest
{
    static GameObject Make(string name, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    static AudioClip Clip(string name) { return AudioClip.Create(name, 441000, 1, 44100, false, false); }

    // The player as its prefab joins it: the girl model, and the main camera with its image effects.
    static GameObject Player(float drugLevel)
    {
        GameObject player = Make("Player", null, "Player");
        player.transform.position = new Vector3(0f, 1f, 0f);
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerState>().currentDrugLevel = drugLevel;
        player.AddComponent<Hide>();
        Make("Girl", player.transform, "Girl").AddComponent<Animation>().AddClip(new AnimationClip { length = 2f }, "girl_dizzy");
        GameObject camera = Make("Main Camera", player.transform, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<BlackScreen>().enabled = false;
        camera.AddComponent<VortexEffect>();
        camera.AddComponent<BlurryMovement>();
        camera.AddComponent<Vignetting>();
        return player;
    }

    // The drug effects as the level joins them: controllers under the player, the ambient sound manager beside it.
    static EffectController Drugged(float level)
    {
        GameObject player = Player(level);
        player.AddComponent<HideController>();
        Make("Dizzyness animation control", player.transform).AddComponent<DizzyAnimationHandler>().girlAnim = player.GetComponentInChildren<Animation>();
        Make("Blinding Effect Controller", player.transform);
        SoundManager ambient = Make("AmbientSoundManager").AddComponent<SoundManager>();
        ambient.gameObject.AddComponent<AudioSource>();
        ambient.gameObject.AddComponent<AudioSource>();
        EffectController fx = player.AddComponent<EffectController>();
        fx.drugLevel1 = Clip("drug1"); fx.drugLevel2 = Clip("drug2"); fx.drugLevel3 = Clip("drug3");
        ambient.soundList = new[] { fx.drugLevel1, fx.drugLevel2, fx.drugLevel3 }.Select(c => new SoundManager.Sound { clip = c, maxVolume = 0.8f, fadeInDuration = 0.5f, fadeOutDuration = 0.5f }).ToArray();
        fx.vortexEffect1 = 0.1f; fx.vortexEffect2 = 0.2f; fx.vortexEffect3 = 0.3f;
        fx.vortexSpeed1 = 1f; fx.vortexSpeed2 = 2f; fx.vortexSpeed3 = 3f;
        fx.dizzynessWeight2 = 0.5f; fx.dizzynessWeight3 = 0.9f;
        fx.randomDizzyness2Lower = fx.randomDizzyness2Upper = 100f;
        fx.randomDizzyness3Lower = fx.randomDizzyness3Upper = 1f;
        fx.randomDizzynessDurationLower = fx.randomDizzynessDurationUpper = 1f;
        return fx;
    }

    static AudioSource Playing(string name)
    {
        return GameObject.Find(name).GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying);
    }

    [Fact]
    public void DrugLevelThreeTurnsOnEveryEffectSwirlsAndBringsDizzySpells()
    {
        EffectController fx = null;
        Host.Build(() => fx = Drugged(3));
        Host.Step(2);
        VortexEffect twirl = Camera.main.GetComponent<VortexEffect>();
        Assert.True(twirl.enabled && GameObject.Find("Blinding Effect Controller").activeSelf);
        Assert.True(Camera.main.GetComponent<MotionBlur>().enabled && Camera.main.GetComponent<BlurryMovement>().enabled);
        Assert.Equal("drug3", Playing("AmbientSoundManager").clip.name);
        Material swirl = (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(twirl);
        Assert.Equal(twirl.angle * (1f + 9f * 0.3f) * Mathf.Sin(Time.time * 3f) * 0.2f, swirl.GetFloat("_Angle"), 4);

        GameObject dizzy = GameObject.Find("Player").transform.FindChild("Dizzyness animation control").gameObject;
        Assert.False(dizzy.activeSelf);
        Assert.True(Host.StepUntil(() => dizzy.activeSelf, 60));
        Host.Step(1);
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
        Host.Step(2);
        Assert.False(twirl.enabled || blur.enabled || GameObject.Find("Blinding Effect Controller"));
        state.currentDrugLevel = 1;
        state.currentState = PlayerState.State.caught;
        Host.Step(2);
        Assert.False(twirl.enabled);
        state.currentState = PlayerState.State.normal;
        Host.Step(2);
        Assert.True(twirl.enabled && GameObject.Find("Blinding Effect Controller"));
        Assert.Equal(1f, twirl.speed);
        Assert.False(blur.enabled);
        Assert.Equal("drug1", Playing("AmbientSoundManager").clip.name);
        twirl.enabled = false;
        Host.Step(2);
        Assert.False(twirl.enabled);

        state.currentDrugLevel = 2;
        Host.Step(30);
        Assert.True(twirl.enabled && blur.enabled);
        Assert.Equal(2f, twirl.speed);
        Assert.Equal(0.5f, fx.transform.FindChild("Dizzyness animation control").GetComponent<DizzyAnimationHandler>().dizzyWeight);
        Assert.Equal("drug2", Playing("AmbientSoundManager").clip.name);
    }

    [Fact]
    public void WalkingAfterLongSneakingBlacksOutUnlessAWardenIsNear()
    {
        EffectController fx = null;
        Host.Build(() => fx = Drugged(2));
        fx.probability = 1;
        BlackScreen black = Camera.main.GetComponent<BlackScreen>();
        PlayerState state = PlayerState.Instance;
        state.currentMovement = PlayerState.MovementState.sneak;
        Host.Step(160);
        state.currentMovement = PlayerState.MovementState.walk;
        Host.Step(1);
        Assert.True(black.enabled);
        Assert.True(Host.StepUntil(() => !black.enabled, 160));

        fx.GetComponent<HideController>().listOfWardens.Add(Make("Warden"));
        state.currentMovement = PlayerState.MovementState.sneak;
        Host.Step(160);
        state.currentMovement = PlayerState.MovementState.walk;
        Host.Step(1);
        Assert.False(black.enabled);
    }

    [Fact]
    public void SneakingLongAtLevelThreeGrowsTheBlurUntilSneakingStops()
    {
        Host.Build(() => Drugged(3));
        MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
        float start = blur.blurAmount;
        PlayerState.Instance.currentMovement = PlayerState.MovementState.sneak;
        Host.Step(450);
        float grown = blur.blurAmount;
        Host.Step(10);
        Assert.True(blur.blurAmount > grown);
        PlayerState.Instance.currentMovement = PlayerState.MovementState.idle;
        Host.Step(1);
        Assert.Equal(start, blur.blurAmount);
    }

    [Fact]
    public void BlurryMovementRampsTheBlurUpThenDownAfterATurn()
    {
        Host.Build(() => Player(0));
        MotionBlur blur = Camera.main.GetComponent<MotionBlur>();
        float start = blur.blurAmount;
        Host.Step(25);
        float top = blur.blurAmount;
        Assert.True(top > start + 0.5f);
        Host.Step(25);
        Assert.True(blur.blurAmount < top);
    }
    // The panic trigger around the player ("Effect tester"), its alarm sources and the game state.
    static PanicMode Panic()
    {
        GameObject tester = Make("Effect tester", Player(1).transform);
        SphereCollider sphere = tester.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 10f;
        PanicMode panic = tester.AddComponent<PanicMode>();
        tester.AddComponent<AudioSource>();
        panic.panicStartSound = Clip("start"); panic.panicSound = Clip("panic"); panic.panicEndSound = Clip("end");
        Make("StartSound").AddComponent<AudioSource>();
        Make("EndSound").AddComponent<AudioSource>().clip = panic.panicEndSound;
        Make("_GameState").AddComponent<GameState>();
        return panic;
    }

    // A warden as far as the panic trigger reads it: its tag, body and AI state (its AI left off).
    static BehaviorRunner Warden(float z)
    {
        GameObject warden = Make("Warden", null, "Warden");
        warden.transform.position = new Vector3(0f, 1f, z);
        warden.AddComponent<CharacterController>();
        BehaviorRunner ai = warden.AddComponent<BehaviorRunner>();
        ai.enabled = false;
        return ai;
    }

    [Fact]
    public void AWardenNearRaisesTheVignetteAHuntAddsTheAlarmAndLeavingCalmsBoth()
    {
        PanicMode panic = null; BehaviorRunner warden = null;
        Host.Build(() => { panic = Panic(); warden = Warden(30f); });
        Vignetting vig = Camera.main.GetComponent<Vignetting>();
        AudioSource alarm = panic.audio;
        Host.Step(1);
        warden.transform.position = new Vector3(0f, 1f, 5f);
        Host.Step(2);
        Assert.Equal(5f * 6.8f / 5.2f, vig.intensity, 3);

        warden.state = BehaviorRunner.AIState.hunting;
        GameState.Instance.enemiesSeeingPlayer = 1;
        Assert.True(Host.StepUntil(() => panic.soundPlayed && vig.intensity > panic.maxVignette, 60));
        Assert.True(alarm.isPlaying && alarm.loop);
        Assert.Equal("panic", alarm.clip.name);

        GameState.Instance.enemiesSeeingPlayer = 0;
        Host.Step(1);
        warden.transform.position = new Vector3(0f, 1f, 30f);
        Host.Step(5);
        Assert.True(GameObject.Find("EndSound").audio.isPlaying);
        Assert.True(Host.StepUntil(() => !alarm.isPlaying && !panic.soundPlayed && vig.intensity < 4.5f, 100));
        Assert.False(GameObject.Find("EndSound").audio.isPlaying);
    }

    [Fact]
    public void AnInvestigatingWardenFadesInTheStartSoundAndTheFullVignette()
    {
        PanicMode panic = null; BehaviorRunner warden = null;
        Host.Build(() => { panic = Panic(); warden = Warden(8f); warden.state = BehaviorRunner.AIState.investigatingSound; });
        AudioSource start = GameObject.Find("StartSound").audio;
        Host.Step(1);
        Assert.Equal(0f, start.volume);
        Assert.True(Host.StepUntil(() => start.volume >= panic.startSoundVolume, 60));
        Assert.True(start.isPlaying);
        Assert.Equal("start", start.clip.name);
        Assert.True(Host.StepUntil(() => Camera.main.GetComponent<Vignetting>().intensity > panic.maxVignette, 100));
    }

    [Fact]
    public void RedScreenFlashesByTheWardensDistanceUntilZIsHeld()
    {
        GUITexture red = null; BehaviorRunner warden = null;
        Host.Build(() => { red = Make("Red").AddComponent<GUITexture>(); Player(1).AddComponent<RedScreen>().red = red; warden = Warden(5f); });
        Host.Step(2);
        Assert.Equal(0.2f, red.color.a, 3);
        warden.transform.position = new Vector3(0f, 1f, 2f);
        Assert.True(Host.StepUntil(() => red.color.a == 0f, 30));
        Assert.True(Host.StepUntil(() => red.color.a == 0.35f, 30));
        Host.SetKey(KeyCode.Z, true);
        Host.Step(60);
        warden.transform.position = new Vector3(0f, 1f, 5f);
        Host.Step(2);
        Assert.NotEqual(0.2f, red.color.a, 3);
    }

    [Fact]
    public void NoiseTestClearsTheGrainAndBothTestsDrawTheirSliders()
    {
        Host.Build(() => { GameObject camera = Player(1).GetComponentInChildren<Camera>().gameObject; camera.AddComponent<NoiseTest>(); camera.AddComponent<VignetteTest>(); });
        Host.Step(1);
        Assert.Equal(0f, Camera.main.GetComponent<NoiseEffect>().grainIntensityMax);
        Assert.Contains("Noise", Host.Drawn);
        Assert.Contains("Vignette", Host.Drawn);
    }
    class FogProbe : MonoBehaviour { public float seen; void OnPreRender() { seen = RenderSettings.fogDensity; } }

    static GameObject Place(string name, Vector3 at, Vector3 size = default(Vector3))
    {
        GameObject go = Make(name);
        go.transform.position = at;
        if (size != Vector3.zero) go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    // The hallway, a balcony beside it and one reached through the portal, with their fog markers;
    // the player's FogChanger, the cameras' fog effects (the portal camera as SinglePortal clones it).
    static FogChanger Fog(Vector3 at)
    {
        RenderSettings.fogDensity = 0.04f;
        GameObject player = Player(1);
        player.transform.position = at;
        FogChanger fog = player.AddComponent<FogChanger>();
        fog.dotThreshold = 0.5f; fog.speed = 0.01f; fog.globalFogSpeed = 1f;
        foreach (GameObject camera in new[] { player.GetComponentInChildren<Camera>().gameObject, Make("Portal Camera", null, "PortalCamera") })
        {
            if (!camera.camera) camera.AddComponent<Camera>();
            camera.AddComponent<GlobalFog>(); camera.AddComponent<GlobalFog>(); camera.AddComponent<CameraRenderSetting>();
        }
        player.GetComponentInChildren<Camera>().gameObject.AddComponent<FogProbe>();
        InitializePlayerForFog markers = Make("Fog markers").AddComponent<InitializePlayerForFog>();
        markers.house = Place("House", Vector3.zero); markers.outdoor = Place("Outdoor", new Vector3(0f, 0f, 10f));
        markers.house_portal = Place("House portal", new Vector3(50f, 0f, 0f)); markers.outdoor_portal = Place("Outdoor portal", new Vector3(50f, 0f, 10f));
        FogAreaActivator areas = Make("Fog areas").AddComponent<FogAreaActivator>();
        areas.balconyArea = Place("Balcony", new Vector3(0f, -0.1f, 5f), new Vector3(20f, 0.2f, 10f));
        areas.balconyArea_fromPortal = Place("Portal balcony", new Vector3(50f, -0.1f, 5f), new Vector3(20f, 0.2f, 10f));
        Place("Hallway", new Vector3(0f, -0.1f, -10f), new Vector3(20f, 0.2f, 20f));
        return fog;
    }

    [Fact]
    public void OnTheBalconyLookingOutThinsTheSceneFogLookingBackThickensItAndTheHallwayStopsIt()
    {
        FogChanger fog = null;
        Host.Build(() => fog = Fog(new Vector3(0f, 1f, 3f)));
        Host.Step(1);
        CameraRenderSetting scene = Camera.main.GetComponent<CameraRenderSetting>();
        GlobalFog[] global = Camera.main.GetComponents<GlobalFog>();
        Host.Step(20);
        Assert.True(fog.enabled);
        Assert.Equal(100f, Camera.main.farClipPlane);
        Assert.True(scene.defaultFogDensity < 0.035f);
        Assert.True(global[0].enabled && global[1].globalDensity >= 1.4f);
        Assert.Equal(Mathf.Sqrt(10f) + 50f, global[1].startDistance, 3);
        Assert.Equal(scene.defaultFogDensity, Camera.main.GetComponent<FogProbe>().seen);
        Assert.Equal(0.04f, RenderSettings.fogDensity);

        float thin = scene.defaultFogDensity;
        fog.transform.position = new Vector3(0f, 1f, 8f);
        fog.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.Step(20);
        Assert.Equal(24f, Camera.main.farClipPlane);
        Assert.True(scene.defaultFogDensity > thin);

        fog.transform.position = new Vector3(0f, 1f, -5f);
        Host.Step(1);
        Assert.False(fog.enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ThePortalBalconyGivesThePortalCameraTheMainCamerasGlobalFog()
    {
        FogChanger fog = null;
        Host.Build(() => fog = Fog(new Vector3(0f, 1f, -5f)));
        Host.Step(2);
        Assert.False(fog.enabled);
        fog.transform.position = new Vector3(50f, 1f, 3f);
        Host.Step(20);
        GameObject portal = GameObject.FindWithTag("PortalCamera");
        GlobalFog[] main = Camera.main.GetComponents<GlobalFog>(), copy = portal.GetComponents<GlobalFog>();
        Assert.True(fog.enabled && fog.isForPortalCameraUse);
        Assert.Equal(Mathf.Sqrt(10f) + 70f, main[1].startDistance, 3);
        Assert.Equal(main[1].startDistance, copy[1].startDistance);
        Assert.True(copy[0].enabled && copy[0].globalDensity == main[0].globalDensity);
        Assert.False(portal.GetComponent<CameraRenderSetting>().defaultFog);
        Assert.Equal(100f, portal.camera.farClipPlane);
    }

    [Fact]
    public void FogDensityTintsEveryFogParticleOnceChanged()
    {
        ParticleAnimator mist = null; FogDensity density = null;
        Host.Build(() => { mist = Make("Mist", null, "FogParticle").AddComponent<ParticleAnimator>(); density = Make("Fog").AddComponent<FogDensity>(); });
        density.fogColor = Color.red;
        density.alphaSlpiderValue = 0.3f;
        Host.Step(1);
        Assert.Equal(default(Color), mist.colorAnimation[0]);
        density.fogDensityChanged = true;
        Host.Step(1);
        Assert.Equal(new Color(1f, 0f, 0f, 0.3f), mist.colorAnimation[0]);
    }
}
