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
}
