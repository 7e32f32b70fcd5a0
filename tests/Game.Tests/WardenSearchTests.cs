/*
 * Tests for wardens searching Room A's hiding places. Scene builds the level, a desk and a closet
 * along the south wall, a three-point patrol that can check Room A at its second point, a full
 * warden and the player, then passes the scene's GlobalAISearchParameters to a callback.
 * HideAtTheDesk puts the player into hiding at the desk after the scene is built. Played gathers
 * the clips run by the warden's model and the closet while stepping. Assertions find the patrols
 * the search creates by their names ("Room A HPP", "Room A ARP", "Room A RP"), then check search
 * flags, clips and runner state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static WardenBuilders;

public class WardenSearchTests : EngineTest
{
    // Room A with a desk and a closet along its south wall, searched from 1.5 m in front of them; a
    // warden whose patrol checks room A at its second point when asked; the player and the search
    // parameters.
    static BehaviorRunner Scene(Vector3 player, Action<GlobalAISearchParameters> search, bool check = true)
    {
        BehaviorRunner runner = null;
        Host.Build(() =>
        {
            Level();
            Place("Desk", HidingPlace.HidingPlaceType.desk, -3f);
            // Only the closet gets its own Animation, with the "PleaseDontCrash" clip added, so
            // Played can see the closet animate during a search.
            AddClip(Place("Closet", HidingPlace.HidingPlaceType.closet, 1f).gameObject.AddComponent<Animation>(), "PleaseDontCrash", 3f);
            // The patrol starts at the warden's spot, goes south to (-7, -5) and then east to (-5,
            // -5). A room check, when asked for, sits on that second point.
            Patrol ward = MakePatrol("Ward", true, new Vector3(-7f, 0f, -3f), new Vector3(-7f, 0f, -5f), new Vector3(-5f, 0f, -5f));
            if (check) AddAction<CheckRoomAction>(ward.points[1]).roomToCheck = GameObject.Find("Room A").GetComponent<Room>();
            runner = FullWarden(new Vector3(-7f, 0f, -3f), Vector3.back);
            Player(player);
            // The callback runs inside Build after every object exists, so parameter changes apply
            // before the first step.
            search(GameObject.Find("Global AI Search Parameters").GetComponent<GlobalAISearchParameters>());
        });
        return runner;
    }

    static HidingPlace Place(string name, HidingPlace.HidingPlaceType type, float x)
    {
        // Both places sit at z = -9.5 against the south wall, the desk at x = -3 and the closet at
        // x = 1, each with a single target point at the same spot.
        HidingPlace place = Child(name, GameObject.Find("Room A").transform, new Vector3(x, 0f, -9.5f)).AddComponent<HidingPlace>();
        place.hidingPlaceType = type;
        place.targetPoints = new[] { Child(name + " In", place.transform, new Vector3(x, 0f, -9.5f)).AddComponent<Target>().transform };
        // One transform serves as both go-to points. It stands 1.5 north at z = -8 and is turned
        // to face -z, toward the place.
        place.wardenGoTo = place.wardenGoToClosetSearch = Child(name + " Search", place.transform, new Vector3(x, 0f, -8f)).transform;
        place.wardenGoTo.rotation = Quaternion.LookRotation(Vector3.back);
        return place;
    }

    // The player hidden at the desk as Hide leaves her (its Start needs the Girl), with an idle
    // HideController and the catch trigger under her.
    static void HideAtTheDesk()
    {
        GameObject player = GameObject.FindWithTag("Player");
        Child("Girl", player.transform, player.transform.position).tag = "Girl";
        Hide hide = player.AddComponent<Hide>();
        player.AddComponent<HideController>().enabled = false;
        GameObject catcher = Child("Catch", player.transform, player.transform.position);
        catcher.AddComponent<SphereCollider>().isTrigger = true;
        catcher.AddComponent<CatchThePlayer>();
        // One step lets the newly added components start before targets are assigned. The state is
        // then set to hiding by hand.
        Host.Step(1);
        hide.StartAssigningTargets(GameObject.Find("Desk In").transform);
        PlayerState.Instance.currentState = PlayerState.State.hiding;
    }

    // Steps until the condition, keeping each clip the warden's model and the closet played.
    static HashSet<string> Played(BehaviorRunner runner, Func<bool> until, int frames)
    {
        HashSet<string> played = new HashSet<string>();
        // The warden's first child Animation and the closet's Animation, read through the legacy
        // GameObject.animation property.
        Animation[] animations = { runner.GetComponentInChildren<Animation>(), GameObject.Find("Closet").animation };
        Assert.True(Host.StepUntil(() =>
        {
            foreach (Animation animation in animations)
                foreach (AnimationState s in animation)
                    if (s.enabled) played.Add(s.name);
            return until();
        }, frames));
        return played;
    }

    [Fact]
    public void ARoomCheckSearchesTheRoomsHidingPlacesThenThePatrolGoesOn()
    {
        BehaviorRunner runner = Scene(new Vector3(-6f, 0f, 5f), p =>
        {
            // Two spots are visited and two searched with no player present, so the generated spot
            // patrol holds both places. The desk clip, the closet clip and the closet's own clip
            // all play, and the warden then resumes his patrol to (-5, -5).
            p.minPointsToVisit = p.maxPointsToVisit = 2;
            p.searchWithNoPlayer = true;
            p.minPointsToSearchNoPlayer = p.maxPointsToSearchNoPlayer = 2;
        });
        AIPatrol patrol = runner.GetComponent<AIPatrol>();
        HashSet<string> played = Played(runner, () => patrol.CurrentPatrolPoint && patrol.CurrentPatrolPoint.name == "Ward.P3", 3000);
        Assert.Equal(2, GameObject.Find("Room A HPP").GetComponent<Patrol>().points.Count);
        Assert.Contains("TableDirectNoPlayer_finalCopy", played);
        Assert.Contains("ClosetNoPlayer_finalCopy", played);
        Assert.Contains("PleaseDontCrash", played);
        Assert.True(Host.StepUntil(() => Flat(runner.transform.position, new Vector3(-5f, 0f, -5f)) < 0.3f, 500));
        Assert.Equal(BehaviorRunner.AIState.patrolling, runner.state);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheSearchParametersLimitTheSpotsVisitedAndSearched()
    {
        // With one spot to visit, one spot stays in `points` and is searched. The other lands in
        // `unusedPoints` unsearched. The only clip seen is "MotionGroup1", so no search clip ran.
        BehaviorRunner runner = Scene(new Vector3(-6f, 0f, 5f), p => p.minPointsToVisit = p.maxPointsToVisit = 1);
        AIPatrol patrol = runner.GetComponent<AIPatrol>();
        HashSet<string> played = Played(runner, () => patrol.CurrentPatrolPoint && patrol.CurrentPatrolPoint.name == "Ward.P3", 2000);
        Patrol spots = GameObject.Find("Room A HPP").GetComponent<Patrol>();
        Assert.True(Assert.Single(spots.points).GetComponent<PerformStandardSearch>().isSearched);
        Assert.False(Assert.Single(spots.unusedPoints).GetComponent<PerformStandardSearch>().isSearched);
        Assert.Equal(new[] { "MotionGroup1" }, played);
    }

    [Fact]
    public void ACheckOfARoomAnotherCheckHoldsLeavesThatChecksMarkAndTheAdjacentRoomCount()
    {
        BehaviorRunner runner = Scene(new Vector3(-6f, 0f, 5f), p => p.alwaysCheckAdjacentRoomsWhenNoPlayer = true);
        AIPatrol patrol = runner.GetComponent<AIPatrol>();
        Func<string, bool> at = name => Host.StepUntil(() => patrol.CurrentPatrolPoint && patrol.CurrentPatrolPoint.name == name, 1000);
        // By the first P3 the room check has created its "Room A ARP" patrol.
        Assert.True(at("Ward.P3") && GameObject.Find("Room A ARP"));
        // Room A is put back into roomsBeingChecked by hand before the next round. After another
        // pass through P1 and P3, the list still holds exactly that one entry and
        // adjacentRoomPatrols stays 0.
        patrol.roomsBeingChecked.Add(GameObject.Find("Room A").GetComponent<Room>());
        Assert.True(at("Ward.P1") && at("Ward.P3"));
        Assert.Equal("Room A", Assert.Single(patrol.roomsBeingChecked).name);
        Assert.Equal(0, patrol.adjacentRoomPatrols);
    }

    [Fact]
    public void ASearchPointWithoutAHidingPlaceIsDoneAtOnceAndThePatrolGoesOn()
    {
        PerformStandardSearch[] spots = new PerformStandardSearch[2];
        Host.Build(() =>
        {
            Level();
            Patrol ward = MakePatrol("Ward", true, new Vector3(-6f, 0f, -5f), new Vector3(-2f, 0f, -5f));
            // Both patrol points get a search action with no hiding place and a weight of
            // VisitThreshold. Each one must end up both searched and done.
            for (int i = 0; i < 2; i++) (spots[i] = AddAction<PerformStandardSearch>(ward.points[i])).searchWeight = PerformStandardSearch.VisitThreshold;
            Warden<AIPatrol>(new Vector3(-6f, 0f, -6f));
        });
        Assert.True(Host.StepUntil(() => Array.TrueForAll(spots, s => s.isSearched && s.isDone), 1500));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AHidingPlayersSpotIsVisitedAndOnlySearchedWhenHerGameRaisedItsWeight(bool raised)
    {
        // The player stands on the desk's spot. With no spots to search when no player is present,
        // any search has to come from her spot's weight.
        BehaviorRunner runner = Scene(new Vector3(-3f, 0f, -9.5f), p => p.maxPointsToSearchNoPlayer = 0);
        HideAtTheDesk();
        GameObject player = GameObject.FindWithTag("Player");
        CatchThePlayer catcher = player.GetComponentInChildren<CatchThePlayer>();
        AIPatrol patrol = runner.GetComponent<AIPatrol>();
        // Waits for the room check to build its spot patrol before reading the HideController's
        // search point.
        Assert.True(Host.StepUntil(() => GameObject.Find("Room A HPP"), 200));
        PerformStandardSearch spot = player.GetComponent<HideController>().searchPoint;
        Assert.Equal("Desk", spot.hidingPlace.name);
        Assert.True(spot.playerIsHere);
        Assert.Equal(PerformStandardSearch.VisitThreshold, spot.searchWeight);
        if (raised)
        {
            // Raising the weight from VisitThreshold to 60 turns the visit into a search that
            // catches her. The catch records this warden and the desk.
            spot.searchWeight = 60;
            Assert.True(Host.StepUntil(() => catcher.playerCaught, 2000));
            Assert.Same(runner.transform, catcher.warden);
            Assert.Same(spot.hidingPlace, catcher.hidingPlace);
            Assert.Equal(BehaviorRunner.AIState.caughtPlayer, runner.state);
            return;
        }
        int waited = 0;
        // Counts steps during which AIPatrol is disabled, that is, time spent at spots.
        Assert.True(Host.StepUntil(() => { if (!patrol.enabled) waited++; return patrol.CurrentPatrolPoint.name == "Ward.P3"; }, 3000));
        Assert.True(spot.isSearched);
        // At 0.02 s a step, the range is 125 to 130 steps of pause for a visit that does not
        // search.
        Assert.InRange(waited * 0.02f, 2.5f, 2.6f);
        Assert.False(catcher.playerCaught);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASoundWhereThePlayerHidesEndsInAHeadSearchWithTwoLinesThenARoomCheck()
    {
        BehaviorRunner runner = Scene(new Vector3(-3f, 0f, -9.5f), p =>
        {
            WardenSounds sounds = GameObject.FindWithTag("Warden").GetComponent<WardenSounds>();
            // A single mono clip of 441000 samples at 44100 Hz, 10 s long, is shared by the three
            // light line arrays.
            sounds.helloSoundsLight = sounds.whoSoundsLight = sounds.nellieSoundsLight = new[] { AudioClip.Create("line", 441000, 1, 44100, false, false) };
        }, false);
        HideAtTheDesk();
        GlobalAIHearingParams.Instance.EmitSoundToWardens(new Vector3(-5f, 0f, -7f), 8f);
        HashSet<string> played = Played(runner, () => GameObject.Find("Room A RP"), 2000);
        Assert.Contains("HeadLeftRight_copy", played);
        // Unity's PlayClipAtPoint makes objects named "One shot audio", so two of them mean two
        // lines were spoken.
        Assert.Equal(2, Array.FindAll(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.name == "One shot audio").Length);
        Assert.Equal(BehaviorRunner.AIState.patrolling, runner.state);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheHeadSearchAlsoStartsWhenTheSoundIsReachedWithTheWardenUnderHisModelsPelvis()
    {
        BehaviorRunner runner = Scene(new Vector3(-3f, 0f, -9.5f), p =>
        {
            WardenSounds sounds = GameObject.FindWithTag("Warden").GetComponent<WardenSounds>();
            // Empty line arrays so the warden speaks no lines in this case.
            sounds.helloSoundsLight = sounds.whoSoundsLight = sounds.nellieSoundsLight = new AudioClip[0];
        }, false);
        HideAtTheDesk();
        Animation model = runner.GetComponentInChildren<Animation>();
        AIGoto go = runner.GetComponent<AIGoto>();
        GlobalAIHearingParams.Instance.EmitSoundToWardens(new Vector3(-5f, 0f, -7f), 8f);
        // Waits until AIGoto is walking the warden toward the sound.
        Assert.True(Host.StepUntil(() => go.enabled, 500));
        // Hung under the pelvis as a door clip hangs him, the warden reaches the sound.
        model.GetComponent<WardenAnimationEventHandler>().makeAnimationParent();
        // Forces arrival at the sound while the warden hangs under the pelvis. The head search
        // clip must start within 10 steps, followed by a state change and the "Room A RP" patrol.
        go.endOfPathReached = true;
        Assert.True(Host.StepUntil(() => model.IsPlaying("HeadLeftRight_copy"), 10));
        Assert.True(Host.StepUntil(() => runner.handleStateChange && GameObject.Find("Room A RP"), 500));
        Assert.Empty(Host.Errors);
    }
}
