/*
 * Tests for warden movers and patrols. Each test builds a level and warden objects inside
 * Host.Build, then advances the engine with Host.Step or Host.StepUntil and asserts on positions,
 * component flags and Host.Errors. The movers covered are AIGoto, AIFollow, AIMoveAlongCurrentPath
 * and AIGoToTransform. The speed test reads its parameters from a prefab registered as a resource
 * before the level is built. The patrol tests build patrols with MakePatrol, attach point actions
 * with AddAction, and read the order of visited points through Walk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static WardenBuilders;

public class WardenMovementTests : EngineTest
{
    // The next points the patrol heads for, in order, as the warden walks them.
    static List<string> Walk(AIPatrol ai, int changes)
    {
        // Collects the name of each new CurrentPatrolPoint, so the point already current on entry
        // is not listed. Assigning `last` inside the Add makes each change count once. The
        // StepUntil result is not checked, so if 10000 steps pass first, a shorter list comes back
        // and the caller's Assert.Equal fails.
        List<string> seen = new List<string>();
        PatrolPoint last = ai.CurrentPatrolPoint;
        Host.StepUntil(() =>
        {
            if (ai.CurrentPatrolPoint != last) seen.Add((last = ai.CurrentPatrolPoint).name);
            return seen.Count >= changes;
        }, 10000);
        return seen;
    }

    // ---- J09: paths and movers ----

    [Fact]
    public void GotoWalksThroughTheDoorwayToItsTarget()
    {
        AIGoto go = null;
        Host.Build(() =>
        {
            Level();
            go = Warden<AIGoto>(new Vector3(-3f, 0f, -3f));
            go.target = new Vector3(-3f, 0f, 3f);
        });
        // Tracks the largest x reached, starting below any point in the level. Start and target
        // share x = -3, so passing x > 4 shows the path went east through the doorway instead of
        // straight north.
        float maxX = -10f;
        Assert.True(Host.StepUntil(() => { maxX = Mathf.Max(maxX, go.transform.position.x); return go.endOfPathReached; }, 2000));
        Assert.True(maxX > 4f);
        Assert.True(Flat(go.transform.position, go.target) < 0.25f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GotoWithRoomAsTargetEndsOnEnteringTheRoom()
    {
        AIGoto go = null;
        Host.Build(() =>
        {
            Level();
            go = Warden<AIGoto>(new Vector3(-3f, 0f, -3f));
            // The target lies in Room B. With roomIsTarget set, the path ends as soon as the
            // warden is inside Room B, which leaves him more than 3 away from the target point.
            go.target = new Vector3(-3f, 0f, 4f);
            go.roomIsTarget = true;
        });
        Assert.True(Host.StepUntil(() => go.endOfPathReached, 2000));
        Assert.Equal("Room B", global::Room.FindCurrentRoom(go.transform.position).name);
        Assert.True(Flat(go.transform.position, go.target) > 3f);
    }

    [Fact]
    public void GotoToATargetInsideAWallGetsAnErrorPathAndEndsStuck()
    {
        AIGoto go = null;
        Host.Build(() =>
        {
            Level();
            go = Warden<AIGoto>(new Vector3(-3f, 0f, -3f));
            // The point (-3, 0, 0) lies inside the wall between the rooms. After 5 steps the
            // seeker's path carries an error and the holder keeps no path. The goto then reports
            // the end of its path, disables itself and never leaves its start.
            go.target = new Vector3(-3f, 0f, 0f);
        });
        Host.Step(5);
        Assert.True(go.GetComponent<Seeker>().GetCurrentPath().error);
        Assert.Null(go.GetComponent<AIPathHolder>().path);
        Assert.True(Host.StepUntil(() => go.endOfPathReached, 500));
        Assert.False(go.enabled);
        Assert.Equal(new Vector3(-3f, 0f, -3f), go.transform.position);
    }

    [Fact]
    public void FollowKeepsAfterTheMovingPlayer()
    {
        AIFollow follow = null;
        GameObject player = null;
        Host.Build(() =>
        {
            Level();
            player = new GameObject("Player");
            player.tag = "Player";
            player.transform.position = new Vector3(-6f, 0f, -3f);
            // The follower starts 5 east of the player in Room A, so the first wait only covers a
            // short straight walk.
            follow = Warden<AIFollow>(new Vector3(-1f, 0f, -3f));
        });
        Assert.True(Host.StepUntil(() => Flat(follow.transform.position, player.transform.position) < 0.3f, 1000));
        // Moving the player straight north into Room B forces the follower through the doorway,
        // which the maxX > 4 check below confirms.
        player.transform.position = new Vector3(-6f, 0f, 3f);
        float maxX = -10f;
        Assert.True(Host.StepUntil(() => { maxX = Mathf.Max(maxX, follow.transform.position.x); return Flat(follow.transform.position, player.transform.position) < 0.3f; }, 3000));
        Assert.True(maxX > 4f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MoveAlongCurrentPathFinishesThePathAnotherMoverLeft()
    {
        AIGoto go = null;
        Host.Build(() =>
        {
            Level();
            go = Warden<AIGoto>(new Vector3(-3f, 0f, -3f));
            go.target = new Vector3(-3f, 0f, 3f);
        });
        // After 100 steps the goto is stopped partway. The AIMoveAlongCurrentPath on the same
        // object must finish the path it left. endOfPathReached staying false shows the goto did
        // not finish it, and `from` being more than 4 away shows real distance was left.
        Host.Step(100);
        go.enabled = false;
        go.GetComponent<AIMoveAlongCurrentPath>().enabled = true;
        Vector3 from = go.transform.position;
        Host.Step(1500);
        Assert.True(Flat(go.transform.position, go.target) < 0.25f);
        Assert.True(Flat(from, go.target) > 4f);
        Assert.False(go.endOfPathReached);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SpeedsComeFromTheParametersLoadedFromResources()
    {
        AISpeed speed = null;
        Host.Build(() =>
        {
            // Registers the parameters prefab, with a speed modifier of 2, under the resource path
            // before the level is built, so the warden picks these values up when it is made.
            GameObject prefab = new GameObject(ParametersName);
            prefab.AddComponent<GlobalAIMovementParameters>().overallSpeedModifier = 2f;
            Host.RegisterResource("_Prefabs/AI/" + ParametersName, prefab);
            Level(false);
            speed = Warden<AIGoto>(new Vector3(-3f, 0f, -4f)).GetComponent<AISpeed>();
            speed.GetComponent<AIGoto>().target = new Vector3(5f, 0f, -4f);
        });
        // After 60 steps the walking speed reads 1.9. Running reads 5.7, three times that, with a
        // rotation speed of 4. Stopping restores 1.9, and the distance covered over 10 running
        // steps must exceed 2.5 times the walking distance.
        Host.Step(60);
        Assert.Equal(1.9f, speed.Speed, 3);
        Vector3 at = speed.transform.position;
        Host.Step(10);
        float walked = Flat(speed.transform.position, at);
        speed.StartRunning();
        Assert.Equal(5.7f, speed.Speed, 3);
        Assert.Equal(4f, speed.GetComponent<AIGoto>().rotationSpeed, 3);
        at = speed.transform.position;
        Host.Step(10);
        Assert.True(Flat(speed.transform.position, at) > 2.5f * walked);
        speed.StopRunning();
        Assert.Equal(1.9f, speed.Speed, 3);
        // The parameters object named ParametersName is present in the scene once it has been
        // loaded.
        Assert.NotNull(GameObject.Find(ParametersName));
    }

    [Fact]
    public void GoToTransformPlacesAndTurnsTheWardenThenStops()
    {
        AIGoToTransform place = null;
        Transform mark = null;
        Host.Build(() =>
        {
            Level();
            mark = new GameObject("Mark").transform;
            mark.position = new Vector3(-1f, 0f, -3f);
            // The mark faces +x and stands 2 east of the warden. The test needs AIGoToTransform to
            // disable itself with `done` set, within 0.01 of the mark's position and 5 degrees of
            // its facing.
            mark.rotation = Quaternion.LookRotation(Vector3.right);
            place = Warden<AIGoToTransform>(new Vector3(-3f, 0f, -3f));
            place.target = mark;
        });
        Assert.True(Host.StepUntil(() => !place.enabled, 1500));
        Assert.True(place.done);
        Assert.True(Flat(place.transform.position, mark.position) < 0.01f);
        Assert.True(Vector3.Angle(place.transform.forward, mark.forward) < 5f);
    }

    // ---- J10: patrols ----

    [Fact]
    public void PatrolWalksItsPointsRoundAndWaitsAtAWaitPoint()
    {
        AIPatrol ai = null;
        WaitAction wait = null;
        Host.Build(() =>
        {
            Level();
            // A repeating three-point patrol with a 2 second WaitAction on its second point.
            // AIPatrol disables itself while waiting at that point. The position must not change
            // and at least 2 seconds must pass before P3 becomes current.
            Patrol ward = MakePatrol("Ward", true, new Vector3(-6f, 0f, -5f), new Vector3(-3f, 0f, -5f), new Vector3(-3f, 0f, -2f));
            wait = AddAction<WaitAction>(ward.points[1]);
            wait.time = 2f;
            ai = Warden<AIPatrol>(new Vector3(-7f, 0f, -6f));
        });
        Assert.True(Host.StepUntil(() => !ai.enabled, 1500));
        Vector3 at = ai.transform.position;
        float since = Time.time;
        Assert.True(Flat(at, wait.transform.position) < 0.25f);
        Assert.True(Host.StepUntil(() => ai.CurrentPatrolPoint.name == "Ward.P3", 200));
        Assert.True(Time.time - since >= 2f);
        Assert.Equal(at, ai.transform.position);
        // Walk starts while P3 is current, so the recorded P1, P2, P3, P1 shows the repeating
        // patrol wrapping from its last point back to its first.
        Assert.Equal(new[] { "Ward.P1", "Ward.P2", "Ward.P3", "Ward.P1" }, Walk(ai, 4));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PatrolWithoutRepeatWalksBackFromItsEnds()
    {
        AIPatrol ai = null;
        Host.Build(() =>
        {
            Level();
            MakePatrol("Hall", false, new Vector3(-6f, 0f, -5f), new Vector3(-4f, 0f, -5f), new Vector3(-2f, 0f, -5f));
            ai = Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
        });
        // Without repeat the warden bounces at each end, P3 then P2 and P1 then P2, never naming
        // an end point twice in a row.
        Assert.Equal(new[] { "Hall.P1", "Hall.P2", "Hall.P3", "Hall.P2", "Hall.P1", "Hall.P2" }, Walk(ai, 6));
    }

    [Fact]
    public void ReverseDirectionTurnsARepeatingPatrolBackwards()
    {
        AIPatrol ai = null;
        Host.Build(() =>
        {
            Level();
            Patrol loop = MakePatrol("Loop", true, new Vector3(-6f, 0f, -5f), new Vector3(-4f, 0f, -5f), new Vector3(-4f, 0f, -3f));
            // Sequence for a reverse action on P3. The warden turns back at P3 (P2, P1), wraps
            // from P1 to P3 because the patrol repeats, then reverses again at P3 to go forwards
            // to P1. followingInversePatrolDirection ends false after the second reversal.
            AddAction<ReverseDirectionAction>(loop.points[2]);
            ai = Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
        });
        Assert.Equal(new[] { "Loop.P1", "Loop.P2", "Loop.P3", "Loop.P2", "Loop.P1", "Loop.P3", "Loop.P1" }, Walk(ai, 7));
        Assert.False(ai.data.followingInversePatrolDirection);
    }

    [Fact]
    public void ChangePatrolSwitchesToTheOtherPatrolAtItsPoint()
    {
        AIPatrol ai = null;
        Patrol other = null;
        Host.Build(() =>
        {
            Level();
            Patrol first = MakePatrol("First", true, new Vector3(-6f, 0f, -5f), new Vector3(-4f, 0f, -5f));
            other = MakePatrol("Other", true, new Vector3(-2f, 0f, -3f), new Vector3(-2f, 0f, -5f), new Vector3(0f, 0f, -5f));
            // On reaching First.P2 the action switches to Other with Other.P2 next and direction
            // Backwards. The warden therefore heads to Other.P2, then Other.P1, then wraps back to
            // Other.P3.
            ChangePatrolAction change = AddAction<ChangePatrolAction>(first.points[1]);
            change.newPatrolPoint = other.points[1];
            change.direction = Patrol.Direction.Backwards;
            ai = Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
            ai.startingPatrol = first;
        });
        Assert.Equal(new[] { "First.P1", "First.P2", "Other.P2", "Other.P1", "Other.P3" }, Walk(ai, 5));
        Assert.Same(other, ai.data.patrol);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APushedPatrolPoppedReturnsToThePatrolLeft()
    {
        AIPatrol ai = null;
        Patrol ward = null, detour = null;
        Host.Build(() =>
        {
            Level();
            ward = MakePatrol("Ward", true, new Vector3(-6f, 0f, -5f), new Vector3(-2f, 0f, -5f));
            detour = MakePatrol("Detour", true, new Vector3(-6f, 0f, -2f));
            ai = Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
            ai.startingPatrol = ward;
        });
        Assert.Equal(new[] { "Ward.P1", "Ward.P2" }, Walk(ai, 2));
        // Pushed after Ward.P2 became current. The warden walks to the detour's single point.
        // Popping must restore the ward patrol with P2 still current.
        ai.PushPatrol(detour);
        Assert.True(Host.StepUntil(() => Flat(ai.transform.position, detour.points[0].transform.position) < 0.25f, 1500));
        ai.PopPatrol();
        Assert.Same(ward, ai.data.patrol);
        Assert.Equal("Ward.P2", ai.CurrentPatrolPoint.name);
        Assert.Equal(new[] { "Ward.P1" }, Walk(ai, 1));
        // When P1 becomes current again the warden stands at P2, so after the pop he walked back
        // to P2 before going on.
        Assert.True(Flat(ai.transform.position, ward.points[1].transform.position) < 0.25f);
    }

    [Fact]
    public void ASearchPointOnAPatrolOfPlainPointsIsSearchedAndThePatrolGoesOn()
    {
        AIPatrol ai = null;
        PerformStandardSearch search = null;
        Host.Build(() =>
        {
            Level();
            Patrol ward = MakePatrol("Ward", true, new Vector3(-6f, 0f, -5f), new Vector3(-2f, 0f, -5f));
            // The search action's hiding place is a bare object with no target points or go-to
            // transforms. Its weight is set to VisitThreshold. The test needs the point marked
            // searched and the warden back at P1 with no exception logged.
            search = AddAction<PerformStandardSearch>(ward.points[1]);
            search.hidingPlace = new GameObject("Desk").AddComponent<HidingPlace>();
            search.searchWeight = PerformStandardSearch.VisitThreshold;
            ai = Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
        });
        Assert.True(Host.StepUntil(() => search.isSearched, 1500));
        Assert.True(Host.StepUntil(() => Flat(ai.transform.position, new Vector3(-6f, 0f, -5f)) < 0.3f, 1500));
        Assert.DoesNotContain(Host.Errors, e => e.Contains("Exception"));
    }

    [Fact]
    public void TheMonitorTellsTheBedListenerWhichWidensTheReachAtABed()
    {
        AIPatrol ai = null;
        Host.Build(() =>
        {
            Level();
            Patrol beds = MakePatrol("Beds", true, new Vector3(-6f, 0f, -5f), new Vector3(-2f, 0f, -5f));
            HidingPlace bed = new GameObject("Bed").AddComponent<HidingPlace>();
            bed.hidingPlaceType = HidingPlace.HidingPlaceType.bed;
            PerformStandardSearch search = AddAction<PerformStandardSearch>(beds.points[1]);
            search.hidingPlace = bed;
            // The bed point's search is marked done beforehand, so the warden only passes it.
            search.isSearched = true;
            ai = Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
        });
        Assert.Equal(new[] { "Beds.P1", "Beds.P2" }, Walk(ai, 2));
        // While the bed point is the target, targetReached is 1. Once P1 is current it is back to
        // 0.2, and the warden is still more than 0.5 from the bed point, so the wider reach let
        // him turn back early.
        Assert.Equal(1f, ai.targetReached);
        Assert.Equal(new[] { "Beds.P1" }, Walk(ai, 1));
        Assert.True(Flat(ai.transform.position, new Vector3(-2f, 0f, -5f)) > 0.5f);
        Assert.Equal(0.2f, ai.targetReached);
    }
}
