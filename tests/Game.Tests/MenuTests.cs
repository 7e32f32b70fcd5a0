/*
 * Loads the splash and 3D menu scenes and checks their timed fades, clicks on text meshes picked
 * by hierarchy path, hover feedback and an iTween camera path. Selected settings take the
 * Highlight colour on their material, while the unselected ones go white. Click results are
 * asserted straight after Scenes.Click, with no step in between.
 */
using UnityEngine;
using Xunit;

public class MenuTests : EngineTest
{
    /// <summary>
    /// RGB 92, 158, 189 out of 255; the three-argument constructor sets alpha to 1.
    /// </summary>
    static readonly Color Highlight = new Color(92f / 255f, 158f / 255f, 189f / 255f);

    [Fact]
    public void SplashFadesEachPictureInAndOutThenLoadsTheMenu()
    {
        Host.LoadScene("StartScene");
        StartScene splash = Object.FindObjectOfType<StartScene>();
        GUITexture logo = splash.texture1, team = splash.texture2;
        Host.Step(20);
        Assert.True(logo.color.a > 0f);
        // The logo object is destroyed, tested through Unity's overloaded bool, while the team
        // picture still exists.
        Assert.True(Host.StepUntil(() => !logo, 500));
        Assert.True(team);
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "3DMenu", 1000));
        Assert.Null(Object.FindObjectOfType<StartScene>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheLastSplashPictureKeepsItsOwnColour()
    {
        Host.LoadScene("StartScene");
        GUITexture warning = Object.FindObjectOfType<StartScene>().texture3;
        Host.Step(1);
        // After a frame the warning picture still has red 1 and green 0.2.
        Assert.Equal(1f, warning.color.r);
        Assert.Equal(0.2f, warning.color.g);
    }

    [Fact]
    public void MenuTextsMoveTheCameraAndPickQualityAndLanguage()
    {
        Host.LoadScene("3DMenu");
        Host.Step(1);
        Transform camera = Camera.main.transform;
        Scenes.Click("/EnglishMenu/Controls");
        Assert.True(Vector3.Distance(camera.position, GameObject.Find("ControlTarget").transform.position) <= 0.01f);
        Scenes.Click("/Controls/Back");
        Assert.True(Vector3.Distance(camera.position, GameObject.Find("MainTarget").transform.position) <= 0.01f);

        Scenes.Click("/EnglishMenu/Settings");
        Scenes.Click("/Settings/High");
        Assert.Equal(QualityLevel.Fantastic, QualitySettings.currentLevel);
        Assert.Equal(Highlight, GameObject.Find("High").renderer.material.color);
        Assert.Equal(Color.white, GameObject.Find("Low").renderer.material.color);

        Scenes.Click("/Settings/Dansk");
        // Danish replaces the English menu texts, so Play is gone and Spil exists.
        Assert.Null(GameObject.Find("Play"));
        Assert.NotNull(GameObject.Find("Spil"));
        Assert.Equal(Highlight, GameObject.Find("DDansk").renderer.material.color);
        Assert.Equal(Color.white, GameObject.Find("DEnglish").renderer.material.color);
    }

    [Fact]
    public void PlayFadesOutAndLoadsTheCutscene()
    {
        Host.LoadScene("3DMenu");
        Host.Step(1);
        Scenes.Click("/EnglishMenu/Play");
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "First_Cutscene", 500));
        // The flag object outlives the load.
        Assert.NotNull(GameObject.Find("EnglishFlag"));
    }

    [Fact]
    public void HoverGrowsAndTintsATextAndLeavingRestoresIt()
    {
        Host.LoadScene("3DMenu");
        Host.Step(1);
        GameObject credits = GameObject.Find("/EnglishMenu/Credits");
        // The text's world position is turned into a screen point so that the mouse sits over it.
        Host.SetMousePosition(Camera.main.WorldToScreenPoint(credits.transform.position));
        Host.Step(1);
        // Hover raises the font size from 40 to 45 and tints the material; moving the mouse to the
        // screen corner restores both.
        Assert.Equal(45, credits.GetComponent<TextMesh>().fontSize);
        Assert.NotEqual(Color.white, credits.renderer.material.color);
        Host.SetMousePosition(Vector3.zero);
        Host.Step(1);
        Assert.Equal(40, credits.GetComponent<TextMesh>().fontSize);
        Assert.Equal(Color.white, credits.renderer.material.color);
    }

    [Fact]
    public void CameraPathScriptFliesTheCameraAlongItsPath()
    {
        Host.LoadScene("3DMenu");
        GameObject camera = Camera.main.gameObject;
        Host.Build(() =>
        {
            iTweenPath path = new GameObject("Path").AddComponent<iTweenPath>();
            path.pathName = "MainToCon";
            path.nodes = new System.Collections.Generic.List<Vector3> { new Vector3(0, 1, -10), new Vector3(15, 3, -15), new Vector3(30, 1, -10) };
            camera.AddComponent<CamMainToCon>();
        });
        Host.Step(75);
        Vector3 halfway = camera.transform.position;
        // After 75 frames the camera's x lies between 5 and 30, and 100 more frames leave it
        // exactly on the last node.
        Assert.True(halfway.x > 5f && halfway.x < 30f);
        Host.Step(100);
        Assert.Equal(new Vector3(30, 1, -10), camera.transform.position);
    }
}
