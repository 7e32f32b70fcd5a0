/*
 * Builds each scene in code instead of loading scene files. RegisterAll hands Host one builder per
 * scene name and registers two prefabs under resource paths. Each builder creates GameObjects
 * through Make, Box, Zone, Group and Text, adds the project's components and fills their fields.
 * Level1 and SecondFloor instantiate the player from the "_Prefabs/Player" resource, so they
 * depend on RegisterAll having registered it. Click drives the menu that Menu builds by moving and
 * pressing the mouse through Host and stepping frames until the camera's Main script stops
 * running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The scenes that the scripts load by name, as short code that creates their objects with the
/// project's components, the way the engine's scene files would.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The builders are passed as delegates keyed by the scene name the scripts load; none of them
    /// is called in this method.
    /// </summary>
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
            // These two paths are the ones Level1 and SecondFloor pass to Resources.Load, so a
            // renamed path has to change in both places.
            Host.RegisterResource("_Prefabs/_GameState", GameStatePrefab());
            Host.RegisterResource("_Prefabs/Player", PlayerPrefab());
        });
    }

    /// <summary>
    /// The parent is set before the position because transform.position is a world position. The
    /// object therefore lands at the given world point wherever the parent stands. With a null
    /// parent it stays at the scene root.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Creates a root object at the origin carrying only a GUITexture tinted with color, for the
    /// splash and the ending to hand to their scripts.
    /// </summary>
    static GUITexture Texture(string name, Color color)
    {
        GUITexture t = Make(name, Vector3.zero).AddComponent<GUITexture>();
        t.color = color;
        return t;
    }

    /// <summary>The intro splash: three full-screen pictures that fade one after another.</summary>
    public static void Splash()
    {
        // The splash script gets its three pictures and its speed only through these fields; the
        // scene holds nothing else.
        StartScene splash = Make("Splash", Vector3.zero).AddComponent<StartScene>();
        splash.texture1 = Texture("Logo", new Color(1f, 1f, 1f, 1f));
        splash.texture2 = Texture("Team", new Color(0.8f, 0.8f, 0.8f, 1f));
        splash.texture3 = Texture("Warning", new Color(1f, 0.2f, 0.2f, 1f));
        splash.speed = 2f;
    }

    /// <summary>A clickable 3D menu text.</summary>
    static GameObject Text(string name, int id, Transform group, Vector3 localPosition)
    {
        // The text is placed at the group's position plus the offset and parented to the group.
        // Groups come from Make with no rotation and unit scale, so the text's local position
        // equals localPosition.
        GameObject go = Make(name, group.position + localPosition, group);
        go.AddComponent<TextMesh>().text = name;
        go.AddComponent<MeshRenderer>();
        // A box of 2 by 0.5 by 0.1 units around the text.
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 0.1f);
        // Id 0 marks a plain label: EnglishMaterial and DanishMaterial get no text component, so
        // nothing reacts to clicks on them.
        if (id != 0) go.AddComponent<text>().id = id;
        return go;
    }

    static Transform Group(string name, Vector3 position, params (string name, int id)[] texts)
    {
        Transform group = Make(name, position).transform;
        // Texts stack downward from 1.5 units above the group in 0.75-unit steps. With five texts
        // the offsets are 1.5, 0.75, 0, -0.75 and -1.5.
        for (int i = 0; i < texts.Length; i++)
            Text(texts[i].name, texts[i].id, group, new Vector3(0f, 1.5f - i * 0.75f, 0f));
        return group;
    }

    /// <summary>The 3D menu: the camera looks at the main texts and flies to the controls, credits and settings.</summary>
    public static void Menu()
    {
        // The camera starts exactly where MainTarget stands, 10 units in front of the main menu
        // groups at (0, 1, 0).
        GameObject camera = Make("Main Camera", new Vector3(0f, 1f, -10f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Main main = camera.AddComponent<Main>();
        main.fadeOutTexture = Make("Fade", Vector3.zero).AddComponent<GUITexture>();
        main.fadeOutSpeed = 1f;
        Make("MainTarget", new Vector3(0f, 1f, -10f));
        // Each target sits 10 units on -z from its group, as the camera does from the main menu.
        // ControlTarget (30, 1, -10) faces Controls at (30, 1, 0), CreditTarget (-30, 1, -10)
        // faces Credits, and QualityTarget (0, 1, 20) faces the settings groups at z 30.
        Make("ControlTarget", new Vector3(30f, 1f, -10f));
        Make("CreditTarget", new Vector3(-30f, 1f, -10f));
        Make("QualityTarget", new Vector3(0f, 1f, 20f));
        Make("EnglishFlag", Vector3.zero);
        Make("Credits Text", Vector3.zero).AddComponent<CreditsText>();
        // Each sound gets a silent clip of 4410 samples at 44100 Hz, mono, which is 0.1 seconds
        // long.
        foreach (string name in new[] { "AudioMouseHover", "AudioMouseClick" })
            Make(name, Vector3.zero).AddComponent<AudioSource>().clip = AudioClip.Create(name, 4410, 1, 44100, false, false);

        // Both language menus share one position. Their first four texts carry different ids,
        // while Exit and Afslut share id 4.
        Group("EnglishMenu", new Vector3(0f, 1f, 0f), ("Play", 1), ("Credits", 2), ("Controls", 3), ("Settings", 12), ("Exit", 4));
        Group("DanishMenu", new Vector3(0f, 1f, 0f), ("Spil", 7), ("Rulletekster", 8), ("Styring", 9), ("Indstillinger", 13), ("Afslut", 4));
        // The English and Danish back texts share an id (10 here, 11 for Credits), so either one
        // acts the same.
        Group("Controls", new Vector3(30f, 1f, 0f), ("Back", 10), ("Tilbage", 10), ("EnglishMaterial", 0), ("DanishMaterial", 0));
        Group("Credits", new Vector3(-30f, 1f, 0f), ("Back", 11), ("Tilbage", 11), ("EnglishMaterial", 0), ("DanishMaterial", 0));
        // The two settings groups give matching items the same ids, for example High and DHigh
        // both 15, so quality and language choices do not depend on the menu language.
        Group("Settings", new Vector3(0f, 1f, 30f), ("High", 15), ("Medium", 16), ("Low", 17), ("English", 5), ("Dansk", 6), ("Back", 14));
        Group("Indstillinger", new Vector3(0f, 1f, 30f), ("DHigh", 15), ("DMedium", 16), ("DLow", 17), ("DEnglish", 5), ("DDansk", 6), ("Tilbage", 14));
    }

    /// <summary>Points the mouse at a menu text, clicks it, and waits until the camera has arrived.</summary>
    public static void Click(string textObject)
    {
        // Camera.main is read once, before the click. The wait below also ends when that camera
        // has been destroyed, and the log line is then skipped.
        Camera camera = Camera.main;
        // The text's world position is projected to screen coordinates, so the mouse is placed
        // over the text's pivot.
        Host.SetMousePosition(camera.WorldToScreenPoint(GameObject.Find(textObject).transform.position));
        // One frame is stepped between moving, pressing and releasing, so each input change falls
        // in its own frame.
        Host.Step(1);
        Host.SetMouseButton(0, true);
        Host.Step(1);
        Host.SetMouseButton(0, false);
        Host.Step(1);
        // The mouse is moved to the screen corner, away from the text, before two more frames run.
        Host.SetMousePosition(Vector3.zero);
        Host.Step(2);
        // The condition is evaluated after each step; 2000 is passed as StepUntil's second
        // argument.
        Host.StepUntil(() => !camera || !camera.GetComponent<Main>().running, 2000);
        if (camera) Console.WriteLine("clicked " + textObject + ": camera at " + camera.transform.position + ", quality " + QualitySettings.currentLevel);
    }

    /// <summary>The GUI menu: flags, then the three buttons whose texts come from the language file.</summary>
    public static MenuScript GuiMenu()
    {
        // The language object is found by its tag, and its parser reads Language.txt from a
        // Resources folder beside the running assembly. File.ReadAllText throws if that file is
        // missing.
        GameObject language = Make("Language", Vector3.zero);
        language.tag = "LanguageManager";
        language.AddComponent<LanguageManager>();
        language.AddComponent<CSV_Parser>().file = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Language.txt")));
        Make("EnglishFlag", Vector3.zero);
        GameObject menu = Make("GUI Menu", Vector3.zero);
        menu.AddComponent<GUIText>();
        MenuScript script = menu.AddComponent<MenuScript>();
        // Three button words; the summary says their shown texts come from the language file.
        script.words = new[] { "Start", "Credits", "Controls" };
        script.EnglishTex = new Texture2D(2, 2) { name = "EnglishFlag" };
        script.DanishTex = new Texture2D(2, 2) { name = "DanishFlag" };
        // The credits start and end points lie 2 units apart vertically, at y -1 and y 1.
        script.start = Make("Credits Start", new Vector3(0f, -1f, 0f)).transform;
        script.end = Make("Credits End", new Vector3(0f, 1f, 0f)).transform;
        script.controlsPosition = Make("Controls Position", new Vector3(0.5f, 0.5f, 0f)).transform;
        script.speed = 0.1f;
        script.danishControls = "W - gå frem";
        // Unlike the registered builders, this one returns the menu script to its caller.
        return script;
    }

    /// <summary>The opening cutscene: the girl's animation plays under a black picture that fades away, then level 1 loads.</summary>
    public static void Cutscene()
    {
        GameObject camera = Make("Main Camera", new Vector3(0f, 1.6f, -5f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // The blur effect is present on the camera but starts disabled.
        camera.AddComponent<BlurVignetting>().enabled = false;
        Animation girl = Make("Girl", Vector3.zero).AddComponent<Animation>();
        // A 4-second clip is added under the name WakeUp and played at once, so it is already
        // running when the black picture begins to fade.
        girl.AddClip(new AnimationClip { length = 4f }, "WakeUp");
        girl.Play("WakeUp");
        GameObject cutscene = Make("Cutscene", Vector3.zero);
        cutscene.AddComponent<GUITexture>().color = Color.black;
        FadeInCutScene fade = cutscene.AddComponent<FadeInCutScene>();
        fade.fadeOutSpeed = 1f;
        fade.seconds = 1f;
        // The girl's animation is the one entry given to the fade's initial list.
        fade.initial.Add(girl);
    }

    /// <summary>The game's state, kept across loads, with the black picture it fades.</summary>
    static GameObject GameStatePrefab()
    {
        GameState state = Make("_GameState", Vector3.zero).AddComponent<GameState>();
        // The black picture is a child of the state object, so the prefab and every copy of it
        // carry both.
        state.guiTex = Make("Black", Vector3.zero, state.transform).AddComponent<GUITexture>();
        state.guiTex.color = Color.black;
        return state.gameObject;
    }

    /// <summary>The player: controller and motor, hiding, the camera with its effects, the girl's model, the state and the catch trigger.</summary>
    static GameObject PlayerPrefab()
    {
        GameObject player = Make("Player", Vector3.zero);
        player.tag = "Player";
        // The layer names used by this builder have to exist in the project's layer settings,
        // since NameToLayer looks them up by name.
        player.layer = LayerMask.NameToLayer("Player");
        // With the controller's default height of 2, a centre 1 metre up makes the capsule span
        // from the feet at 0 to 2 metres.
        player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        player.AddComponent<CharacterMotor>();
        player.AddComponent<Hide>();
        player.AddComponent<HideController>();
        // The camera is a child 1.6 metres above the player's pivot, so it moves with the player.
        GameObject camera = Make("Main Camera", new Vector3(0f, 1.6f, 0f), player.transform);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        camera.AddComponent<BlurVignetting>().enabled = false;
        GameObject girl = Make("Girl", Vector3.zero, player.transform);
        girl.tag = "Girl";
        Animation animation = girl.AddComponent<Animation>();
        // Three 2-second clips, one stand-up and two leans.
        foreach (string clip in new[] { "StandUp", "girl_lean_left", "girl_lean_right" })
            animation.AddClip(new AnimationClip { length = 2f }, clip);
        Make("State", Vector3.zero, player.transform).AddComponent<PlayerState>();
        // The catch trigger reaches a metre around her, on her layer, which the wardens' arrival
        // cast passes through: a warden who stops within a metre of her touches it.
        GameObject catcher = Make("Catch Trigger", new Vector3(0f, 1f, 0f), player.transform);
        catcher.layer = player.layer;
        BoxCollider reach = catcher.AddComponent<BoxCollider>();
        reach.isTrigger = true;
        // Centred 1 metre up, the 2-metre box spans from 0 to 2 metres in height.
        reach.size = new Vector3(2f, 2f, 2f);
        catcher.AddComponent<CatchThePlayer>();
        GameObject target = Make("Visibility Target", new Vector3(0f, 1f, 0f), player.transform);
        // A 0.3-metre sphere at chest height on its own layer, apart from the player's collider.
        target.layer = LayerMask.NameToLayer("Visibility Target");
        target.AddComponent<SphereCollider>().radius = 0.3f;
        player.AddComponent<AudioSource>();
        player.AddComponent<InputController>();
        player.AddComponent<LeanToTheSide>();
        PlayerFootstepSoundwaveEmitter steps = player.AddComponent<PlayerFootstepSoundwaveEmitter>();
        // All three run-clip fields share one empty array.
        steps.footstepRunClipsCarpet = steps.footstepRunClipsStone = steps.footstepRunClipsWood = new AudioClip[0];
        return player;
    }

    /// <summary>A zone: a floor on the "Ground" layer, a spawn point on it, and the level that a checkpoint in it reloads.</summary>
    public static Transform Zone(string name, Vector3 position, string levelName)
    {
        GameObject zone = Make(name, position);
        zone.tag = "Zone";
        // A null levelName leaves the zone without a ZoneLevelName.
        if (levelName != null) zone.AddComponent<ZoneLevelName>().levelName = levelName;
        // The 1-unit-thick floor is centred half a unit down, so its top lies at the zone's
        // height. A zone at y 0 has a floor spanning y -1 to 0, 10 units square.
        GameObject floor = Box(name + " Floor", position + new Vector3(0f, -0.5f, 0f), new Vector3(10f, 1f, 10f), "Ground", zone.transform);
        floor.tag = "Room";
        floor.AddComponent<Room>();
        // The spawn point lies 3 units toward -z from the zone's centre, on top of the floor.
        GameObject spawn = Make("Spawn Point", position + new Vector3(0f, 0f, -3f), zone.transform);
        spawn.tag = "Respawn";
        spawn.AddComponent<SpawnPoint>();
        return zone.transform;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, string layer, Transform parent = null)
    {
        GameObject go = Make(name, position, parent);
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>
    /// Level 1: two zones side by side, and north of the first a walled ward entered by a doorway at
    /// its west end, where a warden patrols; the player at the first spawn point, the fade and
    /// stand-up at the start.
    /// </summary>
    public static void Level1()
    {
        // FindChild looks for a direct child named "Spawn Point", so the player starts at Zone 1's
        // spawn (0, 0, -3).
        Transform spawn = Zone("Zone 1", Vector3.zero, "level1_zone1").FindChild("Spawn Point");
        Zone("Zone 2", new Vector3(10f, 0f, 0f), null);
        Zone("Ward", new Vector3(0f, 0f, 10f), null);
        // With floors 10 wide, Zone 1 covers x -5 to 5 and the ward covers z 5 to 15. Wall S at z
        // 5 spans x -3 to 15, which leaves x -5 to -3 open as the 2-unit doorway at the ward's
        // west end. All walls are 3 units high, from 0 to 3.
        Box("Wall S", new Vector3(6f, 1.5f, 5f), new Vector3(18f, 3f, 0.2f), "Obstacles");
        Box("Wall N", new Vector3(0f, 1.5f, 15f), new Vector3(10f, 3f, 0.2f), "Obstacles");
        Box("Wall E", new Vector3(5f, 1.5f, 10f), new Vector3(0.2f, 3f, 10f), "Obstacles");
        Box("Wall W", new Vector3(-5f, 1.5f, 10f), new Vector3(0.2f, 3f, 10f), "Obstacles");
        AstarPath astar = Make("A*", new Vector3(0f, 0f, 5f)).AddComponent<AstarPath>();
        astar.width = astar.depth = 60;
        astar.nodeSize = 0.5f;
        Make("Global AI Movement Parameters", Vector3.zero).AddComponent<GlobalAIMovementParameters>();
        Make("Global AI Hearing Parameters", Vector3.zero).AddComponent<GlobalAIHearingParams>();
        Make("Global AI Search Parameters", Vector3.zero).AddComponent<GlobalAISearchParameters>();
        // Two points inside the ward at x 3 and -3, z 12. Since repeat is true, AIPatrol wraps
        // from the last point to the first instead of turning back.
        Patrol patrol = Make("Ward Patrol", Vector3.zero).AddComponent<Patrol>();
        patrol.repeat = true;
        foreach (float x in new[] { 3f, -3f })
            patrol.points.Add(Make("Ward P", new Vector3(x, 0f, 12f), patrol.transform).AddComponent<PatrolPoint>());
        // The warden starts on the first patrol point at (3, 0, 12).
        Warden(new Vector3(3f, 0f, 12f));
        // Instantiate names the copy "Player(Clone)", so the name is set back to "Player".
        UnityEngine.Object.Instantiate(Resources.Load("_Prefabs/Player"), spawn.position, spawn.rotation).name = "Player";
        GameObject start = Make("Level Start", Vector3.zero);
        start.AddComponent<Fading>();
        start.AddComponent<PlayStandUpOnStart>();
    }

    // Every clip the warden's animation handler asks for, and the capture's own.
    static readonly string[] WardenClips = { "MotionGroup1", "IdleMoving_copy", "WardenRun2_copy", "ClosetNoPlayer_finalCopy",
        "CurtainsNoPlayer", "TableDirectNoPlayer_finalCopy", "DoneEnterLight_finalCopy", "DoneExitLight_finalCopy",
        "DoneEnterNoLight", "Closet", "ClosetSyringe_finalCopy", "Table", "TableSyringe_finalCopy",
        "SofaDirectNoPlayer_finalCopy", "Sofa", "SofaSyringe_finalCopy", "HeadLeftRight_copy", "Alert90Left", "Alert45Left",
        "Alert90Right", "Alert45Right", "Alert180", "WardenRunDoor", "CatchPlayerFront", "CatchPlayerFrontSyringe",
        "CatchPlayerFrontSyringe_finalCopy", "CatchPlayerBack", "CatchPlayerBackSyringe_finalCopy" };

    /// <summary>
    /// A warden: movers, senses, state machine and voice on the root, and the model child with the
    /// animations (7 s clips, 22 s for the syringe captures), the bones, the eyes and the syringe.
    /// </summary>
    public static BehaviorRunner Warden(Vector3 at)
    {
        GameObject warden = Make("Warden", at);
        warden.tag = "Warden";
        warden.layer = LayerMask.NameToLayer("AIWardens");
        CharacterController controller = warden.AddComponent<CharacterController>();
        controller.center = new Vector3(0f, 1f, 0f);
        controller.radius = 0.4f;
        // These components start enabled. AIPatrol is among them, while the five movers in the
        // next list start disabled.
        foreach (Type type in new[] { typeof(Seeker), typeof(AIPathHolder), typeof(AISpeed), typeof(AIPatrol), typeof(WardenHearing), typeof(OpenDoorInspector), typeof(AutonomousDoorInteracter), typeof(WardenSounds) })
            warden.AddComponent(type);
        foreach (Type type in new[] { typeof(AIGoto), typeof(AIFollow), typeof(AIMoveAlongCurrentPath), typeof(AITurnToward), typeof(AIGoToTransform) })
            ((MonoBehaviour)warden.AddComponent(type)).enabled = false;
        // The vision component looks from an Eyes child placed 1.7 units above the warden's root.
        warden.AddComponent<WardenVision>().eyes = Make("Eyes", at + new Vector3(0f, 1.7f, 0f), warden.transform).transform;
        GameObject model = Make("Model", at, warden.transform);
        // The model is turned 180 degrees about the vertical axis relative to the warden root.
        model.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        Animation animation = model.AddComponent<Animation>();
        // The Contains test is case-sensitive and matches six clips: the closet, table and sofa
        // syringe clips and the three CatchPlayer syringe clips.
        foreach (string name in WardenClips)
            animation.AddClip(new AnimationClip { name = name, length = name.Contains("Syringe") ? 22f : 7f }, name);
        // The clips were added under their own names, so the indexer finds MotionGroup1; it loops
        // and plays from the start.
        animation["MotionGroup1"].wrapMode = WrapMode.Loop;
        animation.Play("MotionGroup1");
        model.AddComponent<LegAnimator>();
        model.AddComponent<LegController>();
        WardenAnimationEventHandler handler = model.AddComponent<WardenAnimationEventHandler>();
        // The bones form one chain of children, Bip001, Pelvis, Spine, Neck and Head, each placed
        // at a world height above at. Both hands hang from the spine.
        handler.Pelvis = Make("Pelvis", at, Make("Bip001", at, model.transform).transform).transform;
        handler.lowerSpine = Make("Spine", at + Vector3.up, handler.Pelvis).transform;
        handler.theNeck = Make("Neck", at + 1.5f * Vector3.up, handler.lowerSpine).transform;
        handler.theHead = Make("Head", at + 1.7f * Vector3.up, handler.theNeck).transform;
        handler.LeftHand = Make("LeftHand", at + Vector3.up, handler.lowerSpine);
        handler.RightHand = Make("RightHand", at + Vector3.up, handler.lowerSpine);
        // Two separate IKLimbCS components on the model, one per arm.
        handler.LeftArmIK = model.AddComponent<IKLimbCS>();
        handler.RightArmIK = model.AddComponent<IKLimbCS>();
        handler.SyringePartOne = Make("Syringe", at + Vector3.up, handler.RightHand.transform);
        handler.SyringePartTwo = Make("Plunger", at + Vector3.up, handler.SyringePartOne.transform);
        // The chained assignment hides the plunger's renderer and then the syringe's, so the
        // syringe starts out of sight.
        handler.SyringePartOne.AddComponent<MeshRenderer>().enabled = handler.SyringePartTwo.AddComponent<MeshRenderer>().enabled = false;
        WardenEyeController eyes = model.AddComponent<WardenEyeController>();
        eyes.EyeTextures = new List<Texture> { new Texture2D(2, 2) };
        // Both eyes sit at the head's position as its children, and every reference and the look
        // target below point at the head.
        eyes.LeftEye = Make("LeftEye", handler.theHead.position, handler.theHead);
        eyes.RightEye = Make("RightEye", handler.theHead.position, handler.theHead);
        eyes.LeftEye.AddComponent<MeshRenderer>();
        eyes.RightEye.AddComponent<MeshRenderer>();
        eyes.LeftRef = eyes.RightRef = eyes.lookAtTarget = handler.theHead;
        model.AddComponent<WardenAnimationEventCalls>();
        warden.AddComponent<RegisterWithHideController>();
        // The BehaviorRunner is added last, after every component above exists, and is returned to
        // the caller.
        return warden.AddComponent<BehaviorRunner>();
    }

    /// <summary>The second floor: a ward with a special-case spawn point by its door, and the player.</summary>
    public static void SecondFloor()
    {
        // The ward floor covers z 35 to 45, so the zone's own spawn point lands at (0, 0, 37), the
        // same spot where the player is placed below.
        Zone("Ward", new Vector3(0f, 0f, 40f), null);
        GameObject door = Make("Ward Door", new Vector3(1f, 0f, 44f));
        door.tag = "Respawn";
        // The door is a second Respawn point, flagged for the special case, inside the ward near
        // its +z edge.
        door.AddComponent<SpawnPoint>().useThisInSpecialCase = true;
        UnityEngine.Object.Instantiate(Resources.Load("_Prefabs/Player"), new Vector3(0f, 0f, 37f), Quaternion.identity).name = "Player";
    }

    /// <summary>The end: the credits in both languages scroll up, then the logo fades in and the menu loads.</summary>
    public static void Ending()
    {
        Make("EndSceneCamera", new Vector3(0f, 1f, -10f)).tag = "EndSceneCamera";
        // Both closing lines start at y -5.
        Make("English", new Vector3(0f, -5f, 0f)).AddComponent<GUIText>().text = "Thank you for playing";
        Make("Danish", new Vector3(0f, -5f, 0f)).AddComponent<GUIText>().text = "Tak fordi du spillede";
        GameObject credits = Make("Credits", Vector3.zero);
        credits.AddComponent<AudioSource>();
        EndScene end = credits.AddComponent<EndScene>();
        end.speed = 4f;
        // The end script gets a white logo picture and a speed of 4.
        end.dadiu = Texture("Logo", Color.white);
    }
}
