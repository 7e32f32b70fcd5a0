/*
 * Tests for the warden's senses, state machine, door handling, voice and body. Scene builds the
 * level, an optional two-point patrol from the warden's spot, a full warden, the player and any
 * extra objects from a callback. Run records each state the BehaviorRunner moves into and,
 * optionally, the clips that play. Door builds a doorway door whose clips and start poses the door
 * tests walk through. Tests assert on state sequences, which movers are enabled, GameState
 * counters, vision zones and positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static WardenBuilders;
using S = BehaviorRunner.AIState;

public class WardenTests : EngineTest
{
    // A warden in room A facing walk, patrolling along it unless it is zero, and the player.
    static BehaviorRunner Scene(Vector3 warden, Vector3 player, Vector3 walk, Action<BehaviorRunner> more = null)
    {
        BehaviorRunner runner = null;
        Host.Build(() =>
        {
            Level();
            // With a zero walk there is no patrol and the warden faces +x.
            if (walk != Vector3.zero) MakePatrol("Ward", true, warden, warden + walk);
            runner = FullWarden(warden, walk != Vector3.zero ? walk : Vector3.right);
            Player(player);
            // Extra objects are added inside the same Build, so they exist before the first step.
            if (more != null) more(runner);
        });
        return runner;
    }

    // Steps until the condition, keeping each state the runner passes through and each clip played.
    static List<S> Run(BehaviorRunner runner, Func<bool> until, HashSet<string> played = null)
    {
        Animation animation = runner.GetComponentInChildren<Animation>();
        // The list starts with the current state and only gains an entry when the state differs
        // from the last one recorded. Repeated frames collapse, while A, B, A still gives three
        // entries. The run fails if the condition is not met within 1000 steps.
        List<S> states = new List<S> { runner.state };
        Assert.True(Host.StepUntil(() =>
        {
            if (states[states.Count - 1] != runner.state) states.Add(runner.state);
            if (played != null) foreach (AnimationState s in animation) if (s.enabled) played.Add(s.name);
            return until();
        }, 1000));
        return states;
    }

    /// <summary>
    /// Looked up by tag on every access, so it follows whatever object holds the tag.
    /// </summary>
    static Transform ThePlayer { get { return GameObject.FindWithTag("Player").transform; } }

    // A door in the doorway, three levels under a root facing room B, with the wardens' door
    // collider (tagged Door) across the doorway and the start poses a metre either side.
    static DoorHandle Door(bool open)
    {
        // The root stands in the doorway at (5, 0, 0). The leaf hangs 1 m up under a Frame level
        // and holds the handle and the "ExitLight" clip.
        Transform root = Child("Door", null, new Vector3(5f, 0f, 0f)).transform;
        GameObject leaf = Child("Leaf", Child("Frame", root, root.position).transform, new Vector3(5f, 1f, 0f));
        // The trigger box is 2 wide and 0.2 deep, centred at 1.25 with a height of 2.5, so it
        // spans from the floor to 2.5 across the doorway.
        GameObject seen = Box("Warden Door Collider", "Warden Door Observation", new Vector3(5f, 1.25f, 0f), new Vector3(2f, 2.5f, 0.2f), root);
        seen.tag = "Door";
        seen.GetComponent<BoxCollider>().isTrigger = true;
        DoorHandle door = Child("Handle", leaf.transform, new Vector3(4.5f, 1f, 0f)).AddComponent<DoorHandle>();
        AddClip(door.doorAnim = leaf.AddComponent<Animation>(), "ExitLight", 1f);
        door.doorOpeningSounds = door.doorClosingSounds = new AudioClip[0];
        // Inside pose at z = -1 on the Room A side. The outside pose at z = +1 is turned 180
        // degrees to face back through the doorway.
        door.WardenStartPosInside = Child("Start Inside", root, new Vector3(5f, 0f, -1f));
        door.WardenStartPosOutside = Child("Start Outside", root, new Vector3(5f, 0f, 1f));
        door.WardenStartPosOutside.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        door.state = open ? DoorHandle.State.open : DoorHandle.State.closed;
        return door;
    }

    // ---- J11: senses and state machine ----

    [Fact]
    public void SeenPlayerIsHuntedThenLostThenSearchedForAndThePatrolGoesOn()
    {
        // The warden walks east from (-7, -5) with the player 7 m straight ahead at (0, -5).
        // Seeing her switches him to hunting with AIFollow on and the seeing counter at 1.
        BehaviorRunner runner = Scene(new Vector3(-7f, 0f, -5f), new Vector3(0f, 0f, -5f), 4f * Vector3.right);
        Assert.Equal(new[] { S.patrolling, S.hunting }, Run(runner, () => runner.state == S.hunting));
        Assert.True(runner.GetComponent<AIFollow>().enabled);
        Assert.Equal(1, GameState.Instance.enemiesSeeingPlayer);
        Assert.True(Host.StepUntil(() => Flat(runner.transform.position, ThePlayer.position) < 1f, 300));
        Assert.Equal(AISpeed.State.running, runner.GetComponent<AISpeed>().MovementState);
        Vector3 lastSeen = runner.GetComponent<WardenVision>().LastSightedPosition;
        // Moving the player into Room B hides her. The warden investigates her last sighted
        // position, ends within 0.5 of it and returns to patrolling with the counter at 0, without
        // creating a "Room A RP" patrol.
        ThePlayer.position = new Vector3(-6f, 0f, 5f);
        Assert.Equal(new[] { S.hunting, S.investigatingLastSeen, S.patrolling }, Run(runner, () => runner.state == S.patrolling));
        Assert.False(runner.GetComponent<AIFollow>().enabled);
        Assert.Equal(0, GameState.Instance.enemiesSeeingPlayer);
        Assert.True(Flat(runner.transform.position, lastSeen) < 0.5f);
        AIPatrol patrol = runner.GetComponent<AIPatrol>();
        Assert.True(Host.StepUntil(() => patrol.CurrentPatrolPoint && patrol.CurrentPatrolPoint.transform.parent.name == "Ward", 200));
        Assert.Null(GameObject.Find("Room A RP"));
        Assert.True(Host.StepUntil(() => Flat(runner.transform.position, patrol.target) < 0.3f, 500));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void VisionZonesGoByFlatAngleAndOnlyAnUnblockedRayCounts()
    {
        LookingAtUs look = null;
        // The warden stands at (0, -5) facing +x. The player counts as hiding throughout the
        // checks.
        Scene(new Vector3(0f, 0f, -5f), new Vector3(4f, 0f, -5f), Vector3.zero, r => look = r.gameObject.AddComponent<LookingAtUs>());
        PlayerState.Instance.currentState = PlayerState.State.hiding;
        // Moves the player, steps 15 frames and returns the zones that flag her.
        Func<float, float, string> zones = (x, z) =>
        {
            ThePlayer.position = new Vector3(x, 0f, z);
            Host.Step(15);
            return (look.A ? "A" : "") + (look.B ? "B" : "") + (look.C ? "C" : "");
        };
        // Sample points: 4 m straight ahead gives A (yet CanSeePlayer is false while she hides).
        // (3, 3) relative, 45 degrees off, gives B. (0.7, 4) relative, about 80 degrees off, gives
        // C. A point 3 m behind gives none, and so does a point in Room B behind the wall.
        Assert.Equal("A", zones(4f, -5f));
        Assert.False(look.GetComponent<WardenVision>().CanSeePlayer());
        Assert.Equal("B", zones(3f, -2f));
        Assert.Equal("C", zones(0.7f, -1f));
        Assert.Equal("", zones(-3f, -5f));
        Assert.Equal("", zones(2f, 3f));
        // With the visibility target lowered to 0.3 m and the player 0.5 m ahead, the vertical
        // angle is steep, yet the zone is still A because only the flat angle counts.
        ThePlayer.Find("Visibility Target").localPosition = new Vector3(0f, 0.3f, 0f);
        Assert.Equal("A", zones(0.5f, -5f));
    }

    [Fact]
    public void APlayerSeenAtTheSideIsTurnedToWithAnAlertThenHunted()
    {
        // The player is about 80 degrees to the warden's left, (0.7, 3.9) relative. He turns with
        // "Alert90Left" before hunting, and AITurnToward is off again once he hunts.
        BehaviorRunner runner = Scene(new Vector3(-7f, 0f, -5f), new Vector3(-6.3f, 0f, -1.1f), 4f * Vector3.right);
        HashSet<string> played = new HashSet<string>();
        Assert.Equal(new[] { S.patrolling, S.turning, S.hunting }, Run(runner, () => runner.state == S.hunting, played));
        Assert.Contains("Alert90Left", played);
        Assert.False(runner.GetComponent<AITurnToward>().enabled);
        Assert.True(runner.GetComponent<WardenVision>().IsInsideSightRangeB);
    }

    [Fact]
    public void ASoundInRangeBehindIsTurnedToThenWalkedToAndSearched()
    {
        BehaviorRunner runner = Scene(new Vector3(-7f, 0f, -5f), new Vector3(0f, 0f, 5f), 4f * Vector3.right);
        WardenAnimationEventHandler handler = runner.GetComponentInChildren<WardenAnimationEventHandler>();
        Host.Step(2);
        // This sound is 8.5 m straight ahead and leaves the warden patrolling.
        GlobalAIHearingParams.Instance.EmitSoundToWardens(new Vector3(1.5f, 0f, -5f), 8f);
        Host.Step(5);
        Assert.Equal(S.patrolling, runner.state);
        // This sound lies about 2.7 m behind the warden, so he has to turn before walking to it.
        Vector3 sound = new Vector3(-9.5f, 0f, -6f);
        GlobalAIHearingParams.Instance.EmitSoundToWardens(sound, 8f);
        bool carried = false;
        // Records whether the warden was hung under the model's pelvis at any step before AIGoto
        // starts. Once it starts, the model is back under the warden.
        Assert.True(Host.StepUntil(() => { carried |= runner.transform.parent == handler.Pelvis; return runner.GetComponent<AIGoto>().enabled; }, 300));
        Assert.True(carried);
        Assert.Same(runner.transform, handler.transform.parent);
        Assert.Equal(new[] { S.investigatingSound, S.patrolling }, Run(runner, () => runner.state == S.patrolling));
        Assert.True(Flat(runner.transform.position, sound) < 0.5f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnOpenDoorOfTheRoomIsInvestigatedAndTheRoomBehindItChecked()
    {
        // An open door and a hidden player far off. The inspector disables itself once it has
        // looked at the door, marks the door seen and starts checking Room A.
        BehaviorRunner runner = Scene(new Vector3(0f, 0f, -5f), new Vector3(-9f, 0f, -9f), 4f * Vector3.right, r => Door(true));
        PlayerState.Instance.currentState = PlayerState.State.hiding;
        OpenDoorInspector inspector = runner.GetComponent<OpenDoorInspector>();
        AIPatrol patrol = runner.GetComponent<AIPatrol>();
        Assert.True(Host.StepUntil(() => !inspector.enabled, 100));
        Assert.True(runner.GetComponent<WardenSounds>().sawOpenDoor);
        Assert.Equal("Room A", patrol.roomsBeingChecked[0].name);
        Assert.Equal(new Vector3(5f, 1.7f, 1.5f), runner.GetComponent<WardenVision>().LastSightedPosition);
        // Investigating the sighting leads the warden through the door into Room B. The check list
        // then holds only Room B, and the inspector is enabled again.
        Assert.Equal(new[] { S.investigatingLastSeen, S.patrolling }, Run(runner, () => GameObject.Find("Room B ARP")));
        Assert.Equal("Room B", global::Room.FindCurrentRoom(runner.transform.position).name);
        Assert.True(inspector.enabled);
        Assert.Equal("Room B", Assert.Single(patrol.roomsBeingChecked).name);
        // The first point of the Room B check patrol lies at the same x and z as the door's inside
        // start pose.
        Assert.Equal(new Vector3(5f, 0.2f, -1f), GameObject.Find("Room B ARP.P1").transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AWardenMadeInARoomWithAnOpenDoorInvestigatesItAtOnce()
    {
        Host.Build(() => { Level(); Door(true); Player(new Vector3(-9f, 0f, -9f)); });
        Host.Step(1);
        BehaviorRunner runner = null;
        // The warden is made in a later Build after one step, and his inspector is already
        // disabled when that Build returns, before any further step.
        Host.Build(() => runner = FullWarden(new Vector3(0f, 0f, -5f), Vector3.right));
        Assert.False(runner.GetComponent<OpenDoorInspector>().enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheAlertLevelSetThroughLookingAtUsDecaysAndTheFieldOfViewSliderIsDrawn()
    {
        LookingAtUs look = null;
        Scene(new Vector3(0f, 0f, -5f), new Vector3(0f, 0f, 5f), Vector3.zero, r =>
        {
            look = r.gameObject.AddComponent<LookingAtUs>();
            GameObject.FindWithTag("MainCamera").AddComponent<FieldOfViewTest>();
        });
        // Level 3 holds at 480 steps and has dropped to level 2 by 520 steps. It reaches level 1
        // by 760 steps.
        look.SetAlertState = BehaviorRunner.AIAlertState.AlertLevel3;
        look.SetState = true;
        Host.Step(480);
        Assert.Equal(BehaviorRunner.AIAlertState.AlertLevel3, look.GetAlertState);
        Host.Step(40);
        Assert.Equal(BehaviorRunner.AIAlertState.AlertLevel2, look.GetAlertState);
        Host.Step(240);
        Assert.Equal(BehaviorRunner.AIAlertState.AlertLevel1, look.GetAlertState);
        // The FieldOfViewTest on the main camera draws a "Field of view" item.
        Assert.Contains("Field of view", Host.Drawn);
    }

    // ---- J13: body and voice ----

    [Fact]
    public void AClosedDoorOnThePathIsPassedWithTheDoorClipsThenThePatrolGoesOn()
    {
        DoorHandle door = null;
        // The warden starts in Room A at (5, -4) and his patrol runs 8 m north through the closed
        // door to (5, 4).
        BehaviorRunner runner = Scene(new Vector3(5f, 0f, -4f), new Vector3(-9f, 0f, 9f), 8f * Vector3.forward, r =>
        {
            door = Door(false);
            r.gameObject.AddComponent<AutonomousDoorInteracter>();
            GameObject.Find("Room A").GetComponent<Room>().isLit = true;
            LightSwitch lightSwitch = Child("Switch", GameObject.Find("Room A").transform, new Vector3(4f, 1f, -1f)).AddComponent<LightSwitch>();
            lightSwitch.switchOnSound = lightSwitch.switchOffSound = new AudioClip[0];
            // Adds a "DoToggleLight" event 2 s into the done-exit clip, so the room's light is
            // switched off as he leaves. Room A therefore ends unlit.
            r.GetComponentInChildren<Animation>().GetClip("DoneExitLight_finalCopy").AddEvent(new AnimationEvent { functionName = "DoToggleLight", time = 2f });
        });
        PlayerState.Instance.currentState = PlayerState.State.hiding;
        HashSet<string> played = new HashSet<string>();
        bool doorPlayed = false;
        Assert.Equal(new[] { S.patrolling, S.interacting, S.patrolling },
            Run(runner, () => (doorPlayed |= door.doorAnim.IsPlaying("ExitLight")) && runner.state == S.patrolling, played));
        Assert.Contains("DoneExitLight_finalCopy", played);
        // Leaving ends at the outside pose with the door closed again, and the patrol goes on to
        // (5, 4).
        Assert.True(Flat(runner.transform.position, door.WardenStartPosOutside.transform.position) < 0.2f);
        Assert.False(GameObject.Find("Room A").GetComponent<Room>().isLit);
        Assert.True(runner.GetComponent<AIPatrol>().enabled);
        Assert.Equal(DoorHandle.State.closed, door.state);
        Assert.True(Host.StepUntil(() => Flat(runner.transform.position, new Vector3(5f, 0f, 4f)) < 0.3f, 300));

        // The patrol wraps back south, so the second passage goes the other way. It must play the
        // done-enter clip and end at the inside pose.
        played.Clear();
        Assert.Equal(new[] { S.patrolling, S.interacting, S.patrolling },
            Run(runner, () => played.Contains("DoneEnterLight_finalCopy") && runner.state == S.patrolling, played));
        Assert.True(Flat(runner.transform.position, door.WardenStartPosInside.transform.position) < 0.2f);
        Assert.True(Host.StepUntil(() => Flat(runner.transform.position, new Vector3(5f, 0f, -4f)) < 0.3f, 300));
        Assert.Empty(Host.Errors);
    }

    static AudioClip[] Sounds(params string[] names)
    {
        // Each clip is mono, 44100 samples at 44100 Hz, so 1 s long.
        return Array.ConvertAll(names, n => AudioClip.Create(n, 44100, 1, 44100, false, false));
    }

    [Fact]
    public void FootstepEventsPlayTheFloorsClipsAndTheVoiceLinesGoByState()
    {
        WardenSounds sounds = null;
        BehaviorRunner runner = Scene(new Vector3(0f, 0f, -5f), new Vector3(0f, 0f, 5f), Vector3.zero, r =>
        {
            // The runner is disabled so the test can set states by hand. A looping 0.5 s
            // "MotionGroup1" with a "FootStep" event at 0.25 s gives two steps each second.
            r.enabled = false;
            sounds = r.GetComponent<WardenSounds>();
            sounds.footstepWalkClipsStone = Sounds("walk 1", "walk 2");
            sounds.footstepRunClipsStone = Sounds("run 1", "run 2");
            sounds.helloSoundsLight = Sounds("hello");
            sounds.whoSoundsLight = Sounds("who");
            sounds.whatSoundsLight = Sounds("what");
            sounds.nellieSoundsLight = Sounds("nellie");
            sounds.wardenSpeaksALot = true;
            Animation animation = r.GetComponentInChildren<Animation>();
            AddClip(animation, "MotionGroup1", 0.5f).AddEvent(new AnimationEvent { functionName = "FootStep", time = 0.25f });
            animation["MotionGroup1"].wrapMode = WrapMode.Loop;
            animation.Play("MotionGroup1");
        });
        // The first steps land on a floor without sound properties: no footstep plays.
        Host.Step(50);
        Assert.Null(sounds.audio.clip);
        // Only from here does the floor have stone sound properties, so footsteps start playing.
        GameObject.Find("Room A").transform.Find("Floor").gameObject.AddComponent<FloorSoundProperties>().floorType = GlobalAIHearingParams.FloorType.stone;
        Func<S, int, string> heard = (state, frames) =>
        {
            runner.state = state;
            SortedSet<string> names = new SortedSet<string>();
            // Sets the state, then steps the full frame count because the condition is always
            // false. Along the way it collects the name of the warden's clip ("" when none) and
            // each one-shot clip. The clip is cleared afterwards so the next call starts fresh.
            Host.StepUntil(() =>
            {
                names.Add(sounds.audio.clip ? sounds.audio.clip.name : "");
                foreach (AudioSource one in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                    if (one.name == "One shot audio") names.Add(one.clip.name);
                return false;
            }, frames, 0.1f);
            sounds.audio.clip = null;
            return string.Join(",", names);
        };
        // SortedSet orders the names, so the empty name comes first and leaves a leading comma.
        // Patrolling plays walk clips, hunting plays run clips, and investigating a sound adds the
        // hello, what and who lines.
        Assert.Equal(",walk 1,walk 2", heard(S.patrolling, 200));
        Assert.Equal(",run 1,run 2", heard(S.hunting, 100));
        Assert.Equal(",hello,run 1,run 2,what,who", heard(S.investigatingSound, 600));
        // Spends 35 patrolling frames, with the result discarded, before the open door is marked
        // seen. The next 10 frames must then speak the "nellie" line.
        heard(S.patrolling, 35);
        sounds.sawOpenDoor = true;
        Assert.Contains("nellie", heard(S.patrolling, 10));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheWardenTypeDressesTheWardenAndTheEyesHeadAndNeckTurnAsSet()
    {
        Material light = new Material();
        Texture[] textures = { new Texture2D(1, 1), new Texture2D(1, 1) };
        WardenEyeController eyes = null;
        BehaviorRunner runner = Scene(new Vector3(0f, 0f, -5f), new Vector3(0f, 0f, 5f), Vector3.zero, r =>
        {
            WardenType type = r.gameObject.AddComponent<WardenType>();
            type.TheWardenType = WardenType._WardenType.NaziWarden;
            type.light = light;
            Transform model = r.transform.Find("Model");
            Child("Body", model, model.position).AddComponent<SkinnedMeshRenderer>();
            eyes = model.gameObject.AddComponent<WardenEyeController>();
            eyes.EyeTextures = new List<Texture>(textures);
            Func<string, GameObject> eye = name =>
            {
                GameObject e = Child(name, model, model.position);
                e.transform.localRotation = Quaternion.identity;
                Child("Iris", e.transform, model.position).AddComponent<MeshRenderer>();
                return e;
            };
            eyes.LeftEye = eye("Left Eye");
            eyes.RightEye = eye("Right Eye");
            eyes.LeftRef = eyes.RightRef = r.GetComponent<WardenVision>().eyes;
            eyes.lookAtTarget = Child("Look", null, new Vector3(2f, 3.7f, -7f)).transform;
            WardenAnimationEventHandler handler = model.GetComponent<WardenAnimationEventHandler>();
            handler.DoHeadLookAt = true;
            handler.addedRotationToHead = new Vector3(20f, 0f, 0f);
            handler.addedRotationToNeck = new Vector3(10f, 0f, 0f);
        });
        Host.Step(1);
        // After one step the type has put the light material on the body and set the sounds to the
        // light type.
        Assert.Same(light, runner.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial);
        Assert.Equal(WardenSounds.wardenType.light, runner.GetComponent<WardenSounds>().WardenType);
        Texture left = eyes.LeftEye.GetComponentInChildren<MeshRenderer>().material.mainTexture;
        // Both eyes show the same texture, picked from the list.
        Assert.Contains(left, textures);
        Assert.Same(left, eyes.RightEye.GetComponentInChildren<MeshRenderer>().material.mainTexture);
        // With the look target at (2, 3.7, -7), the left eye's local rotation must be Euler(-10,
        // 20, 0) within 0.1 degrees.
        Assert.True(Quaternion.Angle(Quaternion.Euler(-10f, 20f, 0f), eyes.LeftEye.transform.localRotation) < 0.1f);
        WardenAnimationEventHandler body = eyes.GetComponent<WardenAnimationEventHandler>();
        // The head and neck keep their added x rotations of 20 and 10 degrees.
        Assert.Equal(20f, body.theHead.localEulerAngles.x, 2);
        Assert.Equal(10f, body.theNeck.localEulerAngles.x, 2);
    }

    [Fact]
    public void WardenMovementLeavesAWaveEachSecondAndTheGhostFollowsAndMirrorsItsCharacter()
    {
        Animation walk = null;
        GhostOriginal ghost = null;
        Host.Build(() =>
        {
            GameObject wave = new GameObject("Visual Sound Wave");
            wave.AddComponent<VisualSoundWave>();
            // The wave prefab is registered under the resource path that WardenMovement spawns
            // from.
            Host.RegisterResource("_Prefabs/Sound Visualization/Visual Sound Wave", wave);
            Player(Vector3.zero);
            walk = Child("Warden", null, new Vector3(1f, 0f, 2f)).AddComponent<Animation>();
            walk.gameObject.AddComponent<WardenMovement>();
            AddClip(walk, "Walk", 5f);
            ghost = new GameObject("Ghost").AddComponent<GhostOriginal>();
            ghost.gameObject.AddComponent<Animation>();
            ghost.character = walk.gameObject;
            ghost.offset = Vector3.up;
        });
        walk.Play("Walk");
        HashSet<VisualSoundWave> waves = new HashSet<VisualSoundWave>();
        // Gathers each distinct wave named "Warden foot step wave" over 105 steps. There must be
        // three, all at the warden's position.
        Host.StepUntil(() =>
        {
            foreach (VisualSoundWave w in UnityEngine.Object.FindObjectsOfType<VisualSoundWave>())
                if (w.name == "Warden foot step wave") waves.Add(w);
            return false;
        }, 105);
        Assert.Equal(3, waves.Count);
        Assert.All(waves, w => Assert.Equal(new Vector3(1f, 0f, 2f), w.transform.position));
        // Turning the warden must move the ghost within one step to the warden's position plus its
        // up offset, with the same rotation.
        walk.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Host.Step(1);
        Assert.Equal(new Vector3(1f, 1f, 2f), ghost.transform.position);
        Assert.Equal(walk.transform.rotation, ghost.transform.rotation);
        // Synch makes the ghost's own Animation play "Walk" at the warden's current clip time.
        ghost.Synch();
        Assert.True(ghost.animation.IsPlaying("Walk"));
        Assert.Equal(walk["Walk"].time, ghost.animation["Walk"].time);
    }
}
