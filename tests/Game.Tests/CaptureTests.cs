using UnityEngine;
using Xunit;

/// <summary>J14: the checkpoint reload that a warden's catch ends in, the drug level, zones and spawn points.</summary>
public class CaptureTests : EngineTest
{
    static readonly Vector3 Zone1Spawn = new Vector3(0f, 0f, -3f), Zone2Spawn = new Vector3(10f, 0f, -3f);

    /// <summary>Level 1 once the stand-up has given control back, the player moved to the position given.</summary>
    static GameObject Level1At(Vector3 position)
    {
        Host.LoadScene("level1_zone1");
        GameObject player = GameObject.FindWithTag("Player");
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
        Host.Step(60);
        Assert.True(camera.GetComponent<BlurVignetting>().enabled);
        Assert.Equal(6, camera.GetComponent<BlurEffect>().iterations);
        Assert.True(camera.GetComponent<Vignetting>().intensity > 4.5f);
        Assert.True(Host.StepUntil(() => !player, 200));
        Host.Step(1);
        GameObject again = GameObject.FindWithTag("Player");
        Assert.Equal("level1_zone1", Application.loadedLevelName);
        Assert.True(Near(Zone2Spawn, again.transform.position));
        Assert.Equal(2f, PlayerState.Instance.currentDrugLevel);
        Assert.True(again.transform.FindChild("Girl").animation.IsPlaying("StandUp"));
        Assert.True(again.GetComponent<HideController>().startMinigameTutorial);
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
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "3DMenu", 400));
        Host.Step(1);
        Assert.Null(Object.FindObjectOfType<GameState>());
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ZoneLevelNameChoosesTheLevelToReloadAndAZoneWithoutOneKeepsTheLast()
    {
        Level1At(new Vector3(2f, 0f, 2f));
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
            pit.transform.position = new Vector3(12f, 0.5f, 3f);
            pit.AddComponent<BoxCollider>().isTrigger = true;
            pit.AddComponent<DeadZone>();
        });
        player.transform.position = new Vector3(12f, 0f, 3f);
        Assert.True(Host.StepUntil(() => !player, 10));
        Host.Step(1);
        Assert.True(Near(Zone2Spawn, GameObject.FindWithTag("Player").transform.position));
        Assert.Equal(1f, PlayerState.Instance.currentDrugLevel);
        Assert.Empty(Host.Errors);
    }
}
