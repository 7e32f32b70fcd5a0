using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static WardenBuilders;
using S = BehaviorRunner.AIState;

public class WardenTests : EngineTest
{
    // A warden in room A facing +x, patrolling Ward when asked, and the player; more joins in.
    static BehaviorRunner Scene(Vector3 warden, Vector3 player, bool patrol = true, Action<BehaviorRunner> more = null)
    {
        BehaviorRunner runner = null;
        Host.Build(() =>
        {
            Level();
            if (patrol) MakePatrol("Ward", true, warden, warden + new Vector3(4f, 0f, 0f));
            runner = FullWarden(warden, Vector3.right);
            Player(player);
            if (more != null) more(runner);
        });
        return runner;
    }

    // Steps until the condition, keeping each state the runner passes through and each clip played.
    static List<S> Run(BehaviorRunner runner, Func<bool> until, int frames, HashSet<string> played = null)
    {
        Animation animation = runner.GetComponentInChildren<WardenAnimationEventHandler>().animation;
        List<S> states = new List<S> { runner.state };
        Assert.True(Host.StepUntil(() =>
        {
            if (states[states.Count - 1] != runner.state) states.Add(runner.state);
            if (played != null) foreach (AnimationState s in animation) if (s.enabled) played.Add(s.name);
            return until();
        }, frames));
        return states;
    }

    static Transform PlayerObject { get { return GameObject.FindWithTag("Player").transform; } }

    // ---- J11: senses and state machine ----

    [Fact]
    public void SeenPlayerIsHuntedThenLostThenSearchedForAndThePatrolGoesOn()
    {
        BehaviorRunner runner = Scene(new Vector3(-7f, 0f, -5f), new Vector3(0f, 0f, -5f));
        Assert.Equal(new[] { S.patrolling, S.hunting }, Run(runner, () => runner.state == S.hunting, 100));
        Assert.True(runner.GetComponent<AIFollow>().enabled);
        Assert.Equal(1, GameState.Instance.enemiesSeeingPlayer);
        Host.Step(20);
        Assert.Equal(AISpeed.State.running, runner.GetComponent<AISpeed>().MovementState);
        Vector3 lastSeen = runner.GetComponent<WardenVision>().LastSightedPosition;
        PlayerObject.position = new Vector3(-6f, 0f, 5f);
        Assert.Equal(new[] { S.hunting, S.investigatingLastSeen, S.patrolling }, Run(runner, () => runner.state == S.patrolling, 1000));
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
        Scene(new Vector3(0f, 0f, -5f), new Vector3(4f, 0f, -5f), false, r => look = r.gameObject.AddComponent<LookingAtUs>());
        WardenVision vision = look.GetComponent<WardenVision>();
        PlayerState.Instance.currentState = PlayerState.State.hiding;
        Func<float, float, string> zones = (x, z) =>
        {
            PlayerObject.position = new Vector3(x, 0f, z);
            Host.Step(15);
            return (look.A ? "A" : "") + (look.B ? "B" : "") + (look.C ? "C" : "");
        };
        Assert.Equal("A", zones(4f, -5f));
        Assert.False(vision.CanSeePlayer());
        Assert.Equal("B", zones(3f, -2f));
        Assert.Equal("C", zones(0.7f, -1f));
        Assert.Equal("", zones(-3f, -5f));
        Assert.Equal("", zones(2f, 3f));
        PlayerObject.Find("Visibility Target").localPosition = new Vector3(0f, 0.3f, 0f);
        Assert.Equal("A", zones(0.5f, -5f));
        PlayerState.Instance.currentState = PlayerState.State.normal;
        Assert.True(vision.CanSeePlayer());
    }

    [Fact]
    public void APlayerSeenAtTheSideIsTurnedToWithAnAlertThenHunted()
    {
        BehaviorRunner runner = Scene(new Vector3(-7f, 0f, -5f), new Vector3(-6.3f, 0f, -1.1f));
        HashSet<string> played = new HashSet<string>();
        Assert.Equal(new[] { S.patrolling, S.turning, S.hunting }, Run(runner, () => runner.state == S.hunting, 1000, played));
        Assert.Contains("Alert90Left", played);
        Assert.False(runner.GetComponent<AITurnToward>().enabled);
        Assert.True(runner.GetComponent<WardenVision>().IsInsideSightRangeB);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASoundInRangeBehindIsTurnedToThenWalkedToAndSearched()
    {
        BehaviorRunner runner = Scene(new Vector3(-7f, 0f, -5f), new Vector3(0f, 0f, 5f));
        WardenAnimationEventHandler handler = runner.GetComponentInChildren<WardenAnimationEventHandler>();
        Host.Step(2);
        GlobalAIHearingParams.Instance.EmitSoundToWardens(new Vector3(1.5f, 0f, -5f), 8f);
        Host.Step(5);
        Assert.Equal(S.patrolling, runner.state);
        Vector3 sound = new Vector3(-9.5f, 0f, -6f);
        GlobalAIHearingParams.Instance.EmitSoundToWardens(sound, 8f);
        bool carried = false;
        AIGoto go = runner.GetComponent<AIGoto>();
        Assert.True(Host.StepUntil(() => { carried |= runner.transform.parent == handler.Pelvis; return go.enabled; }, 300));
        Assert.True(carried);
        Assert.Null(runner.transform.parent);
        Assert.Same(runner.transform, handler.transform.parent);
        Assert.Equal(new[] { S.investigatingSound, S.patrolling }, Run(runner, () => runner.state == S.patrolling, 1000));
        Assert.True(Flat(runner.transform.position, sound) < 0.5f);
        Assert.False(runner.GetComponent<WardenHearing>().NewSound);
        Assert.Empty(Host.Errors);
    }
}
