using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : EngineTest
{
    static AudioClip Clip(string name) { return AudioClip.Create(name, 441000, 1, 44100, false, false); }

    static GameObject Make(string name, Vector3 at, params string[] clips)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        foreach (string clip in clips) go.AddComponent<AudioSource>().clip = Clip(clip);
        return go;
    }

    static GameObject Player(Vector3 at)
    {
        GameObject player = Make("Player", at);
        player.tag = "Player";
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerState>();
        return player;
    }

    static T Zone<T>(params string[] clips) where T : Component
    {
        GameObject zone = Make("Zone", Vector3.zero, clips);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(4f, 4f, 4f);
        return zone.AddComponent<T>();
    }

    static SoundManager Music(params SoundManager.Sound[] sounds)
    {
        SoundManager music = null;
        Host.Build(() => { music = Make("SoundManager", Vector3.zero, "none", "none").AddComponent<SoundManager>(); music.soundList = sounds; });
        Host.Step(1);
        return music;
    }

    static SoundManager.Sound Sound(string name, float fade)
    {
        return new SoundManager.Sound { clip = Clip(name), maxVolume = 0.8f, fadeInDuration = fade, fadeOutDuration = fade };
    }

    static AudioSource Source(Component owner, string clip)
    {
        return owner.GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == clip);
    }

    [Fact]
    public void SoundManagerFadesAMusicInToFullThenCrossfadesToTheNext()
    {
        SoundManager music = Music(Sound("hall", 1f), Sound("yard", 1f));
        music.PlaySound("hall");
        Host.Step(25);
        Assert.Equal(0.4f, Source(music, "hall").volume, 1);
        Host.Step(30);
        Assert.Equal(0.8f, Source(music, "hall").volume);

        music.PlaySound("yard");
        Host.Step(25);
        Assert.Equal(0.4f, Source(music, "hall").volume, 1);
        Assert.Equal(0.4f, Source(music, "yard").volume, 1);
        Host.Step(30);
        Assert.Null(Source(music, "hall"));
        Assert.Equal(0.8f, Source(music, "yard").volume);
    }

    [Fact]
    public void SoundManagerPlaysAZeroFadeAtFullVolumeAndIgnoresUnknownNames()
    {
        SoundManager music = Music(Sound("alarm", 0f));
        music.PlaySound("nothing");
        music.PlaySound("alarm");
        Host.Step(2);
        Assert.Equal(0.8f, Source(music, "alarm").volume);
    }

    [Fact]
    public void SoundTriggerFadesItsSoundsInWhenThePlayerEntersAndOutOnTheNextEntry()
    {
        GameObject player = null; SoundTrigger zone = null;
        Host.Build(() => { player = Player(new Vector3(0f, 1f, -10f)); zone = Zone<SoundTrigger>("birds", "wind"); zone.fadeInDuration = zone.fadeOutDuration = 1f; });
        Host.Step(1);
        player.transform.position = new Vector3(0f, 1f, 0f);
        Host.Step(25);
        Assert.Equal(0.5f, Source(zone, "birds").volume, 1);
        Assert.Equal(0.5f, Source(zone, "wind").volume, 1);
        Host.Step(30);
        player.transform.position = new Vector3(0f, 1f, -10f);
        Host.Step(1);
        player.transform.position = new Vector3(0f, 1f, 0f);
        Host.Step(25);
        Assert.Equal(0.5f, Source(zone, "birds").volume, 1);
        Host.Step(30);
        Assert.False(zone.audio.isPlaying);
    }

    [Fact]
    public void ThreeDSoundTriggerPlaysAClipOnEntryWithoutCuttingOneOff()
    {
        GameObject player = null; ThreeDSoundTrigger zone = null;
        Host.Build(() => { player = Player(new Vector3(0f, 1f, -10f)); zone = Zone<ThreeDSoundTrigger>("none"); zone.sounds = new[] { Clip("creak") }; });
        Host.Step(1);
        player.transform.position = Vector3.zero;
        Host.Step(25);
        Assert.Equal("creak", zone.audio.clip.name);
        player.transform.position = new Vector3(0f, 1f, -10f);
        Host.Step(1);
        player.transform.position = Vector3.zero;
        Host.Step(1);
        Assert.True(zone.audio.time > 0.5f);
    }

    [Fact]
    public void AdaptiveSoundCrossfadesToTheClipOfThePlayersNewState()
    {
        AdaptiveSound music = null;
        Host.Build(() =>
        {
            Player(Vector3.zero);
            music = Make("Music", Vector3.zero, "calm", "none").AddComponent<AdaptiveSound>();
            music.stateSounds = new[] { new AdaptiveSound.StateSound { state = PlayerState.State.hiding, sound = Clip("tense"), duration = 1f } };
        });
        Host.Step(1);
        Assert.Equal(1f, Source(music, "calm").volume);
        PlayerState.Instance.currentState = PlayerState.State.hiding;
        Host.Step(26);
        Assert.Equal(0.5f, Source(music, "calm").volume, 1);
        Assert.Equal(0.5f, Source(music, "tense").volume, 1);
        Host.Step(30);
        Assert.Null(Source(music, "calm"));
        Assert.True(Source(music, "tense").volume > 0.95f);
    }

    [Fact]
    public void EachWardenStepSpawnsARingThatGrowsAndGoes()
    {
        Animation walk = null;
        Host.Build(() =>
        {
            GameObject camera = Make("Main Camera", Vector3.zero);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            GameObject ring = Make("Visual Sound Wave", Vector3.zero);
            ring.AddComponent<MeshRenderer>();
            ring.AddComponent<VisualSoundWave>();
            Host.RegisterResource("_Prefabs/Sound Visualization/Visual Sound Wave", ring);
            GameObject warden = Make("Warden", new Vector3(3f, 0f, 0f));
            warden.AddComponent<BehaviorRunner>().enabled = false;
            warden.AddComponent<WardenSounds>();
            warden.AddComponent<WardenVisualSoundwaveEmitter>();
            GameObject model = Make("Model", new Vector3(3f, 0f, 0f));
            model.transform.parent = warden.transform;
            model.AddComponent<WardenAnimationEventCalls>();
            AnimationClip clip = new AnimationClip { length = 1f, wrapMode = WrapMode.Loop };
            clip.AddEvent(new AnimationEvent { functionName = "FootStep", time = 0.5f });
            walk = model.AddComponent<Animation>();
            walk.AddClip(clip, "walk");
        });
        walk.Play("walk");
        Assert.True(Host.StepUntil(() => GameObject.Find("Sound Wave"), 30));
        GameObject wave = GameObject.Find("Sound Wave");
        Assert.Equal("Sound Wave Manager", wave.transform.parent.name);
        Assert.Equal(new Vector3(3f, 0f, 0f), wave.transform.position);
        Host.Step(1);
        Assert.Equal(Vector3.one * 16f, wave.transform.localScale);
        float t = wave.renderer.material.GetFloat("_t");
        Host.Step(10);
        Assert.True(wave.renderer.material.GetFloat("_t") > t);
        Assert.True(Host.StepUntil(() => !wave, 60));
        Assert.True(Host.StepUntil(() => GameObject.Find("Sound Wave"), 30));
        Assert.Empty(Host.Errors);
    }
}
