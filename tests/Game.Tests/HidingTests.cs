/*
 * Plays the hiding scene through whole scenarios: hiding and leaving, whether a warden's room
 * starts a minigame, and how the Balance and tunnel games move HideController's alert weight and
 * the search point's weight. Scenes start with the warden at (20, 1, 0) over the hallway, and
 * moving it to (-2, 1, -3) over the bedroom puts it in the player's room. HideIn and WardenEnters
 * are the shared opening steps. The last test builds an UnderTable game on its own and reads its
 * private target by reflection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class HidingTests : HidingSceneTest
{
	CameraController Look { get { return cam.GetComponent<CameraController>(); } }

	void HideIn(Vector3 playerAt)
	{
		Scene(playerAt, new Vector3(20f, 1f, 0f));
		Press("Interact");
		// A player standing in front of a spot enters it with one Interact; the 600-frame cap
		// fails the test if hiding never completes.
		Assert.True(Host.StepUntil(() => hide.hidden, 600));
	}

	void WardenEnters()
	{
		warden.transform.position = new Vector3(-2f, 1f, -3f);
		Host.Step(1);
		// playingMinigame is already true one frame after the warden arrives, before the 1 s
		// miniGameDelay has passed; later steps rely on the further 51 frames for the game to be
		// running.
		Assert.True(hc.playingMinigame);
		Host.Step(51);
	}

	[Fact]
	public void InteractHidesInTheClosetAWardenInTheRoomStartsItsGameAndInteractBringsThePlayerOut()
	{
		Scene(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
		Press("Interact");
		// The state change and the disabled movement, leaning and interaction all hold on the same
		// frame as the press.
		Assert.Equal(PlayerState.State.hiding, PlayerState.Instance.currentState);
		Assert.False(player.GetComponent<CharacterMotor>().enabled);
		Assert.False(player.GetComponent<LeanToTheSide>().enabled);
		Assert.False(cam.GetComponent<PlayerInteracter>().enabled);
		Assert.Equal(closet.maxXViewingAngle, Look.maximumX);
		Assert.True(Host.StepUntil(() => girl.animation.IsPlaying("EnterCloset"), 600));
		Assert.True(closet.GetComponentInChildren<Animation>().IsPlaying("DoorClosetOpen"));
		Assert.Equal("EnterCloset", girl.audio.clip.name);
		Assert.True(Host.StepUntil(() => hide.hidden, 600));
		Assert.Equal(CameraController.RotationAxes.CamOnly, Look.axes);
		// Once hidden, the player stands at the closet's own position.
		Assert.True(Vector3.Distance(closet.transform.position, player.transform.position) < 0.01f);

		WardenEnters();
		Transform board = GameObject.Find("Balance_component").transform;
		// While the Balance game runs, the camera is parented to the Board child.
		Assert.Same(board.GetChild(0), cam.transform.parent);

		Press("Interact");
		// Interact ends the game on that same frame: the board is inactive and the camera is back
		// under the player.
		Assert.False(board.gameObject.activeSelf);
		Assert.Same(player.transform, cam.transform.parent);
		Host.Step(1);
		Assert.True(girl.animation.IsPlaying("ExitCloset"));
		Assert.True(closet.GetComponentInChildren<Animation>().IsPlaying("DoorClosetClose"));
		Assert.True(Host.StepUntil(() => !hide.isMoving, 600));
		Assert.False(hide.hidden);
		Assert.Equal(PlayerState.State.normal, PlayerState.Instance.currentState);
		Assert.True(player.GetComponent<CharacterMotor>().enabled);
		Assert.True(cam.GetComponent<PlayerInteracter>().enabled);
		Assert.Equal(CameraController.RotationAxes.MouseY, Look.axes);
		// 150 is the horizontal limit restored on leaving, in place of the closet's
		// maxXViewingAngle.
		Assert.Equal(150f, Look.maximumX);
		Assert.Null(player.transform.parent);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NoGameStartsWhileEveryWardenIsInAnotherRoom()
	{
		HideIn(new Vector3(0f, 1f, 0f));
		Host.Step(200);
		Assert.False(hc.playingMinigame);
		// GameObject.Find returns only active objects, so null here means the board is inactive or
		// gone.
		Assert.Null(GameObject.Find("Balance_component"));
		// The warden is registered even while it is in another room.
		Assert.Contains(warden, hc.listOfWardens);
	}

	[Fact]
	public void LeavingBeforeTheDelayEndsCancelsTheGame()
	{
		HideIn(new Vector3(0f, 1f, 0f));
		warden.transform.position = new Vector3(-2f, 1f, -3f);
		Host.Step(1);
		Press("Interact");
		Host.Step(100);
		Assert.False(hc.playingMinigame);
		Assert.False(hide.hidden);
		Assert.Null(GameObject.Find("Balance_component"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ACaughtOrSeenPlayerCannotHide()
	{
		Scene(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
		PlayerState.Instance.currentState = PlayerState.State.caught;
		Press("Interact");
		// Reset to normal so that the second press tests only the enemiesSeeingPlayer count.
		PlayerState.Instance.currentState = PlayerState.State.normal;
		GameState.Instance.enemiesSeeingPlayer = 1;
		Press("Interact");
		Host.Step(100);
		Assert.False(hide.isMoving || hide.hidden);
		Assert.Equal(PlayerState.State.normal, PlayerState.Instance.currentState);
		Assert.True(player.GetComponent<CharacterMotor>().enabled);
		Assert.Equal(150f, Look.maximumX);
	}

	[Fact]
	public void TheGameStopsWhenTheWardenLeavesAndThePlayerStaysHidden()
	{
		HideIn(new Vector3(0f, 1f, 0f));
		WardenEnters();
		// The game stops one frame after the warden leaves, but the player stays hidden with the
		// camera-only look.
		warden.transform.position = new Vector3(20f, 1f, 0f);
		Host.Step(1);
		Assert.False(hc.playingMinigame);
		Assert.Null(GameObject.Find("Balance_component"));
		Assert.Same(player.transform, cam.transform.parent);
		Assert.True(hide.hidden);
		Assert.Equal(CameraController.RotationAxes.CamOnly, Look.axes);

		warden.transform.position = new Vector3(-2f, 1f, -3f);
		Host.Step(1);
		Assert.True(hc.playingMinigame);
		// The warden leaves again before the delay ends, and no game is running 100 frames later.
		warden.transform.position = new Vector3(20f, 1f, 0f);
		Host.Step(100);
		Assert.False(hc.playingMinigame);
		Assert.Null(GameObject.Find("Balance_component"));
	}

	[Fact]
	public void TheBoardTippingOverRaisesTheSearchWeightAndTheButtonPushesItBack()
	{
		HideIn(new Vector3(0f, 1f, 0f));
		balance.failSoundVolume = 0.3f;
		WardenEnters();
		GameObject.Find("Bedroom").GetComponent<Room>().CreateAndAssignPatrolFromHidingPlaces();
		Assert.NotNull(hc.searchPoint);
		Assert.Same(closet, hc.searchPoint.hidingPlace);

		Transform board = GameObject.Find("Balance_component").transform;
		Rigidbody body = board.rigidbody;
		// With the spin cleared, one frame brings it back positive about the board's forward axis,
		// and five frames with the Minigames button held turn it negative.
		body.angularVelocity = Vector3.zero;
		Host.Step(1);
		Assert.True(Vector3.Dot(body.angularVelocity, board.forward) > 0f);
		Host.SetButton("Minigames", true);
		Host.Step(5);
		Host.SetButton("Minigames", false);
		Assert.True(Vector3.Dot(body.angularVelocity, board.forward) < 0f);
		// The tunnel test reads the same 25 when its game starts.
		Assert.Equal(25, hc.alertWeight);
		Host.Step(1);
		body.angularVelocity = Vector3.zero;
		Host.SetButton("Minigames", true);
		Host.Step(1);
		// The spin that one pressed frame adds from rest; it is measured again after a 50-frame
		// hold and a 0.01 s frame and must match to three decimal places.
		float push = Vector3.Dot(body.angularVelocity, board.forward);
		Host.Step(50);
		Host.SetButton("Minigames", false);
		Host.Step(1, 0.01f);
		Host.Step(1);
		body.angularVelocity = Vector3.zero;
		Host.SetButton("Minigames", true);
		Host.Step(1);
		Host.SetButton("Minigames", false);
		Assert.Equal(push, Vector3.Dot(body.angularVelocity, board.forward), 3);

		// A 50-degree roll about forward counts as a loss: the second AudioSource plays at the set
		// 0.3 volume and the weight goes from 25 to 35, then reaches 60 after 200 frames, with the
		// search point's weight matching.
		board.rotation = Quaternion.AngleAxis(50f, board.forward) * board.rotation;
		Host.Step(1);
		AudioSource fail = balance.GetComponents<AudioSource>()[1];
		Assert.True(fail.isPlaying);
		Assert.Equal(0.3f, fail.volume);
		Assert.True(balance.DidLoose());
		Assert.Equal(35, hc.alertWeight);
		Host.Step(200);
		Assert.Equal(60, hc.alertWeight);
		Assert.Equal(60, hc.searchPoint.searchWeight);

		// LookRotation of the forward axis removes the roll; one righted frame takes the weight
		// from 60 to 55.
		board.rotation = Quaternion.LookRotation(board.forward);
		Host.Step(1);
		Assert.False(balance.DidLoose());
		Assert.Equal(55, hc.alertWeight);

		Press("Interact");
		Assert.True(Host.StepUntil(() => !hide.isMoving, 600));
		// No minigame is mapped to Crouching, so hiding under the bed now starts no game, and the
		// bed's search point ends with weight 0.
		GameObject.Find("Bed Out").tag = "Crouching";
		player.transform.position = new Vector3(3f, 1f, 0f);
		player.transform.rotation = Quaternion.identity;
		Press("Interact");
		Assert.True(Host.StepUntil(() => hide.hidden, 600));
		Host.Step(60);
		GameObject.Find("Bedroom").GetComponent<Room>().CreateAndAssignPatrolFromHidingPlaces();
		Host.Step(1);
		Assert.Equal("Bed", hc.searchPoint.hidingPlace.name);
		Assert.Equal(0, hc.searchPoint.searchWeight);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void UnderTheBedPressesOutsideTheTintedPulseAreMissesAndOneInsideIsAHit()
	{
		HideIn(new Vector3(3f, 1f, 0f));
		Assert.True(girl.animation.IsPlaying("EnterSofa"));
		WardenEnters();
		Vignetting vig = cam.GetComponent<Vignetting>();
		Assert.True(tunnel.startGame);
		Assert.Equal(25, hc.alertWeight);
		// Each of five presses outside the pulse is a miss, yet the weight only goes from 25 to
		// 35, the same rise as one tip-over.
		for (int i = 0; i < 5; i++) { Press("Minigames"); Assert.True(tunnel.DidLoose()); }
		Assert.Same(tunnel.missSound, tunnel.audio.clip);
		Host.Step(1);
		Assert.Equal(35, hc.alertWeight);

		// The tunnel's tint is green, so a green component in the vignette marks the pulse.
		Assert.True(Host.StepUntil(() => vig.tint.g > 0f, 300));
		float before = vig.intensity;
		Press("Minigames");
		Assert.False(tunnel.DidLoose());
		Assert.Same(tunnel.hitSound, tunnel.audio.clip);
		// A hit cuts the vignette intensity by more than 4 at once.
		Assert.True(vig.intensity < before - 4f);

		warden.transform.position = new Vector3(20f, 1f, 0f);
		Host.Step(1);
		// When the warden leaves, the tint returns to black and the still-high intensity eases
		// down to 0.375 or less.
		Assert.False(tunnel.startGame);
		Assert.Equal(Color.black, vig.tint);
		Assert.True(vig.intensity > 1f);
		Assert.True(Host.StepUntil(() => vig.intensity <= 0.375f, 500));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void UnderTheBedAPressCountsOnceHoweverManyPhysicsStepsItsFrameHas()
	{
		HideIn(new Vector3(3f, 1f, 0f));
		WardenEnters();
		for (int i = 0; i < 6; i++)
		{
			Host.SetButton("Minigames", true);
			// The first press comes in a 0.01 s frame and the other five in 0.04 s frames; all six
			// together still raise the weight from 25 to only 35.
			Host.Step(1, i == 0 ? 0.01f : 0.04f);
			Host.SetButton("Minigames", false);
			Host.Step(1);
			if (i == 0) Assert.True(tunnel.DidLoose());
		}
		Assert.Equal(35, hc.alertWeight);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void UnderTableGamePutsItsMarkerOnItsDepthAndPushesItsBodyToItsTarget()
	{
		Scene(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
		UnderTable_minigame game = null;
		Host.Build(() =>
		{
			game = Make("Under table", new Vector3(0f, 0f, 20f)).AddComponent<UnderTable_minigame>();
			game.gameObject.AddComponent<Rigidbody>();
			game.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			game.mouse = Make("Cursor", Vector3.zero).transform;
		});
		Host.Step(2);
		Assert.Equal(20f, game.mouse.position.z, 3);
		// After two frames the cursor sits at the body's z of 20, and the body moves mostly along
		// negative z, faster than twice its x speed.
		Assert.True(game.rigidbody.velocity.z < -2f * Mathf.Abs(game.rigidbody.velocity.x));

		// newPosition is private, so it is read by reflection.
		FieldInfo target = typeof(UnderTable_minigame).GetField("newPosition", BindingFlags.Instance | BindingFlags.NonPublic);
		Vector3 reached = (Vector3)target.GetValue(game);
		// With the body moved to within 0.01 of the target, one frame is enough for a different
		// target to be chosen.
		game.transform.position = reached + new Vector3(0.01f, 0f, 0f);
		Host.Step(1);
		Assert.NotEqual(reached, (Vector3)target.GetValue(game));
		Assert.Empty(Host.Errors);
	}
}
