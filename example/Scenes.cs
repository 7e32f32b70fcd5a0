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
        Host.RegisterScene("First_Cutscene", () => { });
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
}
