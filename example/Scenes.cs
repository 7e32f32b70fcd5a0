using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The scenes that the scripts load by name, as short code that creates their objects with the
/// project's components, the way the engine's scene files would.
/// </summary>
public static class Scenes
{
    public static void RegisterAll()
    {
        Host.RegisterScene("StartScene", Splash);
        Host.RegisterScene("3DMenu", Menu);
        Host.RegisterScene("First_Cutscene", Cutscene);
        Host.RegisterScene("level1_zone1", Level1);
        Host.RegisterScene("Second_Floor_1", SecondFloor);
        Host.RegisterScene("EndScene", Ending);
        // Prefabs made the way a scene makes objects, then taken out of the scene: they wake only as copies.
        Host.Build(() =>
        {
            Host.RegisterResource("_Prefabs/_GameState", GameStatePrefab());
            Host.RegisterResource("_Prefabs/Player", PlayerPrefab());
        });
    }

    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static GUITexture Texture(string name, Color color)
    {
        GUITexture t = Make(name, Vector3.zero).AddComponent<GUITexture>();
        t.color = color;
        return t;
    }

    /// <summary>The intro splash: three full-screen pictures that fade one after another.</summary>
    public static void Splash()
    {
        StartScene splash = Make("Splash", Vector3.zero).AddComponent<StartScene>();
        splash.texture1 = Texture("Logo", new Color(1f, 1f, 1f, 1f));
        splash.texture2 = Texture("Team", new Color(0.8f, 0.8f, 0.8f, 1f));
        splash.texture3 = Texture("Warning", new Color(1f, 0.2f, 0.2f, 1f));
        splash.speed = 2f;
    }

    /// <summary>A clickable 3D menu text.</summary>
    static GameObject Text(string name, int id, Transform group, Vector3 localPosition)
    {
        GameObject go = Make(name, group.position + localPosition, group);
        go.AddComponent<TextMesh>().text = name;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 0.1f);
        if (id != 0) go.AddComponent<text>().id = id;
        return go;
    }

    static Transform Group(string name, Vector3 position, params (string name, int id)[] texts)
    {
        Transform group = Make(name, position).transform;
        for (int i = 0; i < texts.Length; i++)
            Text(texts[i].name, texts[i].id, group, new Vector3(0f, 1.5f - i * 0.75f, 0f));
        return group;
    }

    /// <summary>The 3D menu: the camera looks at the main texts and flies to the controls, credits and settings.</summary>
    public static void Menu()
    {
        GameObject camera = Make("Main Camera", new Vector3(0f, 1f, -10f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Main main = camera.AddComponent<Main>();
        main.fadeOutTexture = Make("Fade", Vector3.zero).AddComponent<GUITexture>();
        main.fadeOutSpeed = 1f;
        Make("MainTarget", new Vector3(0f, 1f, -10f));
        Make("ControlTarget", new Vector3(30f, 1f, -10f));
        Make("CreditTarget", new Vector3(-30f, 1f, -10f));
        Make("QualityTarget", new Vector3(0f, 1f, 20f));
        Make("EnglishFlag", Vector3.zero);
        Make("Credits Text", Vector3.zero).AddComponent<CreditsText>();
        foreach (string name in new[] { "AudioMouseHover", "AudioMouseClick" })
            Make(name, Vector3.zero).AddComponent<AudioSource>().clip = AudioClip.Create(name, 4410, 1, 44100, false, false);

        Group("EnglishMenu", new Vector3(0f, 1f, 0f), ("Play", 1), ("Credits", 2), ("Controls", 3), ("Settings", 12), ("Exit", 4));
        Group("DanishMenu", new Vector3(0f, 1f, 0f), ("Spil", 7), ("Rulletekster", 8), ("Styring", 9), ("Indstillinger", 13), ("Afslut", 4));
        Group("Controls", new Vector3(30f, 1f, 0f), ("Back", 10), ("Tilbage", 10), ("EnglishMaterial", 0), ("DanishMaterial", 0));
        Group("Credits", new Vector3(-30f, 1f, 0f), ("Back", 11), ("Tilbage", 11), ("EnglishMaterial", 0), ("DanishMaterial", 0));
        Group("Settings", new Vector3(0f, 1f, 30f), ("High", 15), ("Medium", 16), ("Low", 17), ("English", 5), ("Dansk", 6), ("Back", 14));
        Group("Indstillinger", new Vector3(0f, 1f, 30f), ("DHigh", 15), ("DMedium", 16), ("DLow", 17), ("DEnglish", 5), ("DDansk", 6), ("Tilbage", 14));
    }

    /// <summary>Points the mouse at a menu text, clicks it, and waits until the camera has arrived.</summary>
    public static void Click(string textObject)
    {
        Camera camera = Camera.main;
        Host.SetMousePosition(camera.WorldToScreenPoint(GameObject.Find(textObject).transform.position));
        Host.Step(1);
        Host.SetMouseButton(0, true);
        Host.Step(1);
        Host.SetMouseButton(0, false);
        Host.Step(1);
        Host.SetMousePosition(Vector3.zero);
        Host.Step(2);
        Host.StepUntil(() => !camera || !camera.GetComponent<Main>().running, 2000);
        if (camera) Console.WriteLine("clicked " + textObject + ": camera at " + camera.transform.position + ", quality " + QualitySettings.currentLevel);
    }

    /// <summary>The GUI menu: flags, then the three buttons whose texts come from the language file.</summary>
    public static MenuScript GuiMenu()
    {
        GameObject language = Make("Language", Vector3.zero);
        language.tag = "LanguageManager";
        language.AddComponent<LanguageManager>();
        language.AddComponent<CSV_Parser>().file = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Language.txt")));
        GameObject menu = Make("GUI Menu", Vector3.zero);
        menu.AddComponent<GUIText>();
        MenuScript script = menu.AddComponent<MenuScript>();
        script.words = new[] { "Start", "Credits", "Controls" };
        script.EnglishTex = new Texture2D(2, 2) { name = "EnglishFlag" };
        script.DanishTex = new Texture2D(2, 2) { name = "DanishFlag" };
        script.start = Make("Credits Start", new Vector3(0f, -1f, 0f)).transform;
        script.end = Make("Credits End", new Vector3(0f, 1f, 0f)).transform;
        script.controlsPosition = Make("Controls Position", new Vector3(0.5f, 0.5f, 0f)).transform;
        script.speed = 0.1f;
        script.danishControls = "W - gå frem";
        return script;
    }

    /// <summary>The opening cutscene: the girl's animation plays under a black picture that fades away, then level 1 loads.</summary>
    public static void Cutscene()
    {
        GameObject camera = Make("Main Camera", new Vector3(0f, 1.6f, -5f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<BlurVignetting>().enabled = false;
        Animation girl = Make("Girl", Vector3.zero).AddComponent<Animation>();
        girl.AddClip(new AnimationClip { length = 4f }, "WakeUp");
        girl.Play("WakeUp");
        GameObject cutscene = Make("Cutscene", Vector3.zero);
        cutscene.AddComponent<GUITexture>().color = Color.black;
        FadeInCutScene fade = cutscene.AddComponent<FadeInCutScene>();
        fade.fadeOutSpeed = 1f;
        fade.seconds = 1f;
        fade.initial.Add(girl);
    }

    /// <summary>The game's state, kept across loads, with the black picture it fades.</summary>
    static GameObject GameStatePrefab()
    {
        GameState state = Make("_GameState", Vector3.zero).AddComponent<GameState>();
        state.guiTex = Make("Black", Vector3.zero, state.transform).AddComponent<GUITexture>();
        state.guiTex.color = Color.black;
        return state.gameObject;
    }

    /// <summary>The player: controller and motor, hiding, the camera with its effects, the girl's model, the state and the catch trigger.</summary>
    static GameObject PlayerPrefab()
    {
        GameObject player = Make("Player", Vector3.zero);
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        player.AddComponent<CharacterMotor>();
        player.AddComponent<Hide>();
        player.AddComponent<HideController>();
        GameObject camera = Make("Main Camera", new Vector3(0f, 1.6f, 0f), player.transform);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<BlurVignetting>().enabled = false;
        GameObject girl = Make("Girl", Vector3.zero, player.transform);
        girl.tag = "Girl";
        girl.AddComponent<Animation>().AddClip(new AnimationClip { length = 2f }, "StandUp");
        Make("State", Vector3.zero, player.transform).AddComponent<PlayerState>();
        GameObject catcher = Make("Catch Trigger", new Vector3(0f, 1f, 0f), player.transform);
        catcher.AddComponent<BoxCollider>().isTrigger = true;
        catcher.AddComponent<CatchThePlayer>();
        return player;
    }

    /// <summary>A zone: a floor on the "Ground" layer, a spawn point on it, and the level that a checkpoint in it reloads.</summary>
    public static Transform Zone(string name, Vector3 position, string levelName)
    {
        GameObject zone = Make(name, position);
        zone.tag = "Zone";
        if (levelName != null) zone.AddComponent<ZoneLevelName>().levelName = levelName;
        GameObject floor = Make(name + " Floor", position + new Vector3(0f, -0.5f, 0f), zone.transform);
        floor.layer = LayerMask.NameToLayer("Ground");
        floor.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
        GameObject spawn = Make("Spawn Point", position + new Vector3(0f, 0f, -3f), zone.transform);
        spawn.tag = "Respawn";
        spawn.AddComponent<SpawnPoint>();
        return zone.transform;
    }

    /// <summary>Level 1: two zones side by side, the player at the first spawn point, the fade and stand-up at the start.</summary>
    public static void Level1()
    {
        Transform spawn = Zone("Zone 1", Vector3.zero, "level1_zone1").FindChild("Spawn Point");
        Zone("Zone 2", new Vector3(10f, 0f, 0f), null);
        UnityEngine.Object.Instantiate(Resources.Load("_Prefabs/Player"), spawn.position, spawn.rotation).name = "Player";
        GameObject start = Make("Level Start", Vector3.zero);
        start.AddComponent<Fading>();
        start.AddComponent<PlayStandUpOnStart>();
    }

    /// <summary>The second floor: a ward with a special-case spawn point by its door, and the player.</summary>
    public static void SecondFloor()
    {
        Zone("Ward", new Vector3(0f, 0f, 40f), null);
        GameObject door = Make("Ward Door", new Vector3(1f, 0f, 44f));
        door.tag = "Respawn";
        door.AddComponent<SpawnPoint>().useThisInSpecialCase = true;
        UnityEngine.Object.Instantiate(Resources.Load("_Prefabs/Player"), new Vector3(0f, 0f, 37f), Quaternion.identity).name = "Player";
    }

    /// <summary>The end: the credits in both languages scroll up, then the logo fades in and the menu loads.</summary>
    public static void Ending()
    {
        Make("EndSceneCamera", new Vector3(0f, 1f, -10f)).tag = "EndSceneCamera";
        Make("English", new Vector3(0f, -5f, 0f)).AddComponent<GUIText>().text = "Thank you for playing";
        Make("Danish", new Vector3(0f, -5f, 0f)).AddComponent<GUIText>().text = "Tak fordi du spillede";
        GameObject credits = Make("Credits", Vector3.zero);
        credits.AddComponent<AudioSource>();
        EndScene end = credits.AddComponent<EndScene>();
        end.speed = 4f;
        end.dadiu = Texture("Logo", Color.white);
    }
}
