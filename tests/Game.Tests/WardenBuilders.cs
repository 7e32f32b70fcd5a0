/*
 * Builds the scene for the warden tests out of plain GameObjects: a two-room level split by a wall
 * with one doorway, an A* grid, wardens that carry every mover with one enabled, patrols made of
 * points, and a player with the global game-state and parameter objects. Each builder returns the
 * component or object a test goes on to use. Room, Box and Child are the small helpers the other
 * builders rely on for naming, parenting, placing, layering and colliders. FullWarden builds on
 * Warden, adding senses, sounds and an animated model with its bones, and adds BehaviorRunner
 * last.
 */
using System;
using UnityEngine;

/// <summary>The level, wardens, patrols and player of the warden tests, joined the way a scene joins them.</summary>
static class WardenBuilders
{
    /// <summary>
    /// Level creates the movement parameters object under this name when its flag is true, so tests
    /// can use the same name to find it.
    /// </summary>
    public const string ParametersName = "Global AI Movement Parameters";

    // Two rooms side by side along z, split at z = 0 by a wall with a doorway at 4 < x < 6, and the
    // A* grid over both.
    public static void Level(bool parameters = true)
    {
        // Each floor is 10 m deep and centred on its room's z, so Room A spans z from -10 to 0 and
        // Room B spans z from 0 to 10, and both span x from -10 to 10.
        Room("Room A", -5f);
        Room("Room B", 5f);
        // The west wall is centred at x = -3 and is 14 m wide, so it spans x from -10 to 4. The
        // east wall is centred at 8 and is 4 m wide, so it spans 6 to 10. The 2 m gap between them
        // is the doorway.
        Box("Wall West", "Obstacles", new Vector3(-3f, 1.5f, 0f), new Vector3(14f, 3f, 0.4f), null);
        Box("Wall East", "Obstacles", new Vector3(8f, 1.5f, 0f), new Vector3(4f, 3f, 0.4f), null);
        AstarPath astar = new GameObject("A*").AddComponent<AstarPath>();
        // 40 by 40 nodes of 0.5 m make a 20 m square, the size of the two floors together.
        astar.width = 40; astar.depth = 40; astar.nodeSize = 0.5f;
        // Passing false leaves the global movement parameters object out of the scene.
        if (parameters) new GameObject(ParametersName).AddComponent<GlobalAIMovementParameters>();
    }

    public static Room Room(string name, float z)
    {
        GameObject room = new GameObject(name);
        room.tag = "Room";
        room.transform.position = new Vector3(0f, 0f, z);
        // A 0.2 m slab centred at y = -0.1 puts the walking surface at y = 0.
        Box("Floor", "Ground", new Vector3(0f, -0.1f, z), new Vector3(20f, 0.2f, 10f), room.transform);
        return room.AddComponent<Room>();
    }

    public static GameObject Box(string name, string layer, Vector3 position, Vector3 size, Transform parent)
    {
        GameObject go = Child(name, parent, position);
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    public static GameObject Child(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        // The position is set in world space, so the object lands on the given point whatever its
        // parent is.
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    // The warden as its prefab joins it: every mover side by side, only the one under test enabled.
    static readonly Type[] Movers = { typeof(AIPatrol), typeof(AIGoto), typeof(AIFollow), typeof(AIMoveAlongCurrentPath), typeof(AITurnToward), typeof(AIGoToTransform) };

    public static T Warden<T>(Vector3 at) where T : MonoBehaviour
    {
        GameObject warden = new GameObject("Warden");
        warden.tag = "Warden";
        warden.layer = LayerMask.NameToLayer("AIWardens");
        warden.transform.position = at;
        CharacterController controller = warden.AddComponent<CharacterController>();
        controller.center = new Vector3(0f, 1f, 0f);
        controller.radius = 0.4f;
        warden.AddComponent<Seeker>();
        warden.AddComponent<AIPathHolder>();
        warden.AddComponent<AISpeed>();
        // GetComponent<T> below finds nothing unless T was added to the object. If T is not a
        // mover, every mover stays disabled.
        foreach (Type mover in Movers)
            ((MonoBehaviour)warden.AddComponent(mover)).enabled = mover == typeof(T);
        warden.AddComponent<BedCouchPatrolPointListener>();
        return warden.GetComponent<T>();
    }

    public static Patrol MakePatrol(string name, bool repeat, params Vector3[] at)
    {
        // Patrols made one after another share a single "Patrols" parent.
        GameObject patrols = GameObject.Find("Patrols") ?? new GameObject("Patrols");
        Patrol patrol = new GameObject(name).AddComponent<Patrol>();
        patrol.transform.parent = patrols.transform;
        patrol.repeat = repeat;
        // Points are numbered from 1 in argument order, so MakePatrol("Loop", true, a, b) gives
        // Loop.P1 at a and Loop.P2 at b, both children of the patrol.
        for (int i = 0; i < at.Length; i++)
            patrol.points.Add(Child(name + ".P" + (i + 1), patrol.transform, at[i]).AddComponent<PatrolPoint>());
        return patrol;
    }

    public static T AddAction<T>(PatrolPoint point) where T : PatrolPointAction
    {
        T action = point.gameObject.AddComponent<T>();
        // The action is both a component on the point's object and an entry in its actions list.
        // The list follows the order of the AddAction calls.
        point.actions.Add(action);
        return action;
    }

    /// <summary>
    /// Vector3 is a struct, so zeroing y here changes only the local copies. For example, (0,0,0)
    /// to (3,5,4) gives 5.
    /// </summary>
    public static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0f; return Vector3.Distance(a, b); }

    // The whole warden: movers, senses, state machine, voice, and the model child whose Animation
    // has every state the handler's Start asks for (2.5 s clips but for the head search and the
    // closet), with the bones it moves.
    static readonly string[] Clips = { "MotionGroup1", "IdleMoving_copy", "WardenRun2_copy", "ClosetNoPlayer_finalCopy",
        "CurtainsNoPlayer", "TableDirectNoPlayer_finalCopy", "DoneEnterLight_finalCopy", "DoneExitLight_finalCopy",
        "DoneEnterNoLight", "Closet", "ClosetSyringe_finalCopy", "Table", "TableSyringe_finalCopy",
        "SofaDirectNoPlayer_finalCopy", "Sofa", "SofaSyringe_finalCopy", "HeadLeftRight_copy", "Alert90Left", "Alert45Left",
        "Alert90Right", "Alert45Right", "Alert180", "WardenRunDoor", "CatchPlayerFront", "CatchPlayerFrontSyringe",
        "CatchPlayerBack", "CatchPlayerBackSyringe_finalCopy" };

    public static BehaviorRunner FullWarden(Vector3 at, Vector3 facing)
    {
        // The warden is built with AIPatrol as its only enabled mover.
        GameObject warden = Warden<AIPatrol>(at).gameObject;
        warden.transform.rotation = Quaternion.LookRotation(facing);
        // The eyes sit 1.7 m above the warden's feet.
        warden.AddComponent<WardenVision>().eyes = Child("Eyes", warden.transform, at + new Vector3(0f, 1.7f, 0f)).transform;
        warden.AddComponent<WardenHearing>();
        warden.AddComponent<OpenDoorInspector>();
        warden.AddComponent<WardenSounds>();
        warden.AddComponent<WardenVisualSoundwaveEmitter>().enabled = false;
        GameObject model = Child("Model", warden.transform, at);
        // The model is turned half a turn about y relative to the warden.
        model.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        Animation animation = model.AddComponent<Animation>();
        foreach (string name in Clips)
            AddClip(animation, name, name == "HeadLeftRight_copy" ? 5.5f : name == "ClosetNoPlayer_finalCopy" ? 9f : 2.5f);
        // Only the walk cycle loops, and it is the clip playing from the start.
        animation["MotionGroup1"].wrapMode = WrapMode.Loop;
        animation.Play("MotionGroup1");
        // The walk cycle keeps the pelvis at rest; the door passes carry it, and the warden hung
        // under it, 2 m on through the doorway.
        animation.GetClip("MotionGroup1").SetCurve("Bip001/Pelvis", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, 1f, 0f));
        foreach (string name in new[] { "DoneEnterLight_finalCopy", "DoneExitLight_finalCopy", "DoneEnterNoLight" })
            animation.GetClip(name).SetCurve("Bip001/Pelvis", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, 2.5f, 2f));
        model.AddComponent<LegAnimator>();
        WardenAnimationEventHandler handler = model.AddComponent<WardenAnimationEventHandler>();
        // Bip001 is a child of the model and Pelvis a child of Bip001, so the "Bip001/Pelvis"
        // curve path resolves from the Animation's object. Every bone starts at the warden's
        // position.
        handler.Pelvis = Child("Pelvis", Child("Bip001", model.transform, at).transform, at).transform;
        handler.lowerSpine = Child("Spine", handler.Pelvis, at).transform;
        handler.theNeck = Child("Neck", handler.lowerSpine, at).transform;
        handler.theHead = Child("Head", handler.theNeck, at).transform;
        // The hands hang from the spine, and there are no arm bones.
        handler.LeftHand = Child("LeftHand", handler.lowerSpine, at);
        handler.RightHand = Child("RightHand", handler.lowerSpine, at);
        // The two limb components sit on the same object and are told apart only by which handler
        // field holds each one.
        handler.LeftArmIK = model.AddComponent<IKLimbCS>();
        handler.RightArmIK = model.AddComponent<IKLimbCS>();
        model.AddComponent<WardenAnimationEventCalls>();
        // BehaviorRunner is added after every other part of the warden exists.
        return warden.AddComponent<BehaviorRunner>();
    }

    public static AnimationClip AddClip(Animation animation, string name, float length)
    {
        // The clip is registered under its own name, so animation[name] and GetClip(name) find it.
        AnimationClip clip = new AnimationClip { name = name, length = length };
        animation.AddClip(clip, name);
        return clip;
    }

    // The player as the wardens perceive him (a visibility target at chest height, a camera), with
    // the scene's game state and the hearing and search parameters.
    public static GameObject Player(Vector3 at)
    {
        GameObject player = Child("Player", null, at);
        player.tag = "Player";
        Child("State", player.transform, at).AddComponent<PlayerState>();
        // The target is a 0.3 m sphere 1 m above the player's feet.
        GameObject target = Child("Visibility Target", player.transform, at + Vector3.up);
        target.layer = LayerMask.NameToLayer("Visibility Target");
        target.AddComponent<SphereCollider>().radius = 0.3f;
        GameObject camera = Child("Main Camera", player.transform, at + 1.6f * Vector3.up);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // These objects sit at the scene root, not under the player, and each call to Player makes
        // another set.
        new GameObject("_GameState").AddComponent<GameState>();
        new GameObject("Global AI Hearing Parameters").AddComponent<GlobalAIHearingParams>();
        new GameObject("Global AI Search Parameters").AddComponent<GlobalAISearchParameters>();
        return player;
    }
}
