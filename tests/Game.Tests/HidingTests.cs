using System.Linq;
using UnityEngine;
using Xunit;

public class HidingTests : EngineTest
{
	GameObject player, girl, warden;
	Camera cam;
	Hide hide;
	HideController hc;
	HidingPlace closet;
	Balance_minigame balance;
	AltTunnelVision tunnel;

	static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged", int layer = 0)
	{
		GameObject go = new GameObject(name) { tag = tag, layer = layer };
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	static AudioClip Sound(string name, float seconds = 0.5f) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false, false); }

	static void Clips(Animation anim, WrapMode wrap, params string[] names)
	{
		foreach (string n in names) anim.AddClip(new AnimationClip { name = n, length = 1f, wrapMode = wrap }, n);
	}

	static Transform Room(string name, Vector3 centre)
	{
		GameObject room = Make(name, centre, null, "Room");
		room.AddComponent<Room>();
		Make(name + " Floor", centre + Vector3.down * 0.5f, room.transform, "Untagged", LayerMask.NameToLayer("Ground"))
			.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
		return room.transform;
	}

	/// <summary>A spot with two approach points: the outer one picks the minigame by its tag, the inner one holds the animations.</summary>
	static HidingPlace Spot(string name, Transform room, HidingPlace.HidingPlaceType type, Vector3 at, string gameTag, PlayerAnimationHandler.PlayerAnimations enter, PlayerAnimationHandler.PlayerAnimations exit)
	{
		GameObject go = Make(name, at, room, "Untagged", LayerMask.NameToLayer("Interactable"));
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0f, 0.5f);
		box.size = new Vector3(1.5f, 2f, 0.8f);
		HidingPlace place = go.AddComponent<HidingPlace>();
		place.hidingPlaceType = type;
		place.wardenGoTo = Make(name + " Search", at + Vector3.back * 1.5f, go.transform).transform;
		if (type == HidingPlace.HidingPlaceType.closet)
			Clips(Make("Cupboard", at, go.transform).AddComponent<Animation>(), WrapMode.Once, "DoorClosetOpen", "DoorClosetClose");
		Target inner = Make(name + " In", at, go.transform, "Untagged").AddComponent<Target>();
		inner.nr = 1;
		inner.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		inner.EnterAnimation = enter;
		inner.ExitAnimation = exit;
		Target outer = Make(name + " Out", at + Vector3.back * 0.8f, go.transform, gameTag).AddComponent<Target>();
		outer.nextTarget = inner.transform;
		place.targetPoints = new[] { outer.transform, inner.transform };
		return place;
	}

	void Scene(Vector3 playerAt, Vector3 wardenAt)
	{
		Host.Build(() =>
		{
			Transform bedroom = Room("Bedroom", Vector3.zero);
			Room("Hallway", new Vector3(20f, 0f, 0f));
			player = Make("Player", playerAt, null, "Player", LayerMask.NameToLayer("Player"));
			player.AddComponent<CharacterMotor>();
			hide = player.AddComponent<Hide>();
			hc = player.AddComponent<HideController>();
			player.AddComponent<EffectController>();
			player.AddComponent<TutorialController>();
			player.AddComponent<LeanToTheSide>();
			player.AddComponent<PauseGame>().enabled = false;
			Make("PlayerState", playerAt, player.transform).AddComponent<PlayerState>();
			girl = Make("Girl", playerAt, player.transform, "Girl");
			Animation anim = girl.AddComponent<Animation>();
			Clips(anim, WrapMode.ClampForever, "EnterCloset", "EnterTable", "EnterSofa");
			Clips(anim, WrapMode.Once, "ExitCloset", "ExitTable", "ExitSofa", "girl_lean_left", "girl_lean_right");
			girl.AddComponent<AudioSource>();
			girl.AddComponent<PlayerAnimationHandler>().sounds = new[] { new PlayerAnimationHandler.animationSound { sound = Sound("EnterCloset") } };
			Make("Root_Control", playerAt, girl.transform);
			Make("Dizzyness animation control", playerAt, player.transform).AddComponent<DizzyAnimationHandler>();
			Make("Blinding Effect Controller", playerAt, player.transform);
			GameObject camera = Make("Main Camera", playerAt + Vector3.up * 0.6f, player.transform, "MainCamera");
			cam = camera.AddComponent<Camera>();
			camera.AddComponent<CameraController>();
			camera.AddComponent<Vignetting>();
			camera.AddComponent<BlackScreen>();
			camera.AddComponent<VortexEffect>();
			camera.AddComponent<BlurryMovement>();
			camera.AddComponent<PlayerInteracter>();
			Make("_GameState", Vector3.zero).AddComponent<GameState>();

			closet = Spot("Closet", bedroom, HidingPlace.HidingPlaceType.closet, new Vector3(0f, 1f, 1.6f), "Standing",
				PlayerAnimationHandler.PlayerAnimations.EnterCloset, PlayerAnimationHandler.PlayerAnimations.ExitCloset);
			Spot("Bed", bedroom, HidingPlace.HidingPlaceType.bed, new Vector3(3f, 1f, 1.6f), "Lying",
				PlayerAnimationHandler.PlayerAnimations.EnterSofa, PlayerAnimationHandler.PlayerAnimations.ExitSofa);

			GameObject board = Make("Balance_component", Vector3.zero);
			board.AddComponent<Rigidbody>();
			Make("Board", Vector3.zero, board.transform);
			GameObject games = Make("Minigames", Vector3.zero);
			balance = games.AddComponent<Balance_minigame>();
			games.AddComponent<AudioSource>();
			games.AddComponent<AudioSource>();
			balance.goodSound = Sound("good", 3f);
			balance.failSounds = new[] { Sound("fail1"), Sound("fail2") };
			tunnel = Make("Tunnel", Vector3.zero).AddComponent<AltTunnelVision>();
			tunnel.startSound = Sound("start");
			tunnel.missSound = Sound("miss");
			tunnel.hitSound = Sound("hit");
			tunnel.tint = Color.green;
			tunnel.soundLevel = Enumerable.Range(1, 5).Select(i => Sound("level" + i, 2f)).ToArray();
			hc.miniGameDelay = 1f;
			hc.miniGames = new[]
			{
				new HideController.Minigames { triggerTag = "Standing", gameScript = balance },
				new HideController.Minigames { triggerTag = "Lying", gameScript = tunnel },
			};

			warden = Make("Warden", wardenAt, null, "Warden");
			warden.AddComponent<RegisterWithHideController>();
		});
		Host.Step(1);
	}

	void Press(string button)
	{
		Host.SetButton(button, true);
		Host.Step(1);
		Host.SetButton(button, false);
	}

	CameraController Look { get { return cam.GetComponent<CameraController>(); } }

	void HideIn(Vector3 playerAt)
	{
		Scene(playerAt, new Vector3(20f, 1f, 0f));
		Press("Interact");
		Assert.True(Host.StepUntil(() => hide.hidden, 600));
	}

	void WardenEnters()
	{
		warden.transform.position = new Vector3(-2f, 1f, -3f);
		Host.Step(1);
		Assert.True(hc.playingMinigame);
		Host.Step(51);
	}

	[Fact]
	public void InteractHidesInTheClosetAWardenInTheRoomStartsItsGameAndInteractBringsThePlayerOut()
	{
		Scene(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
		Press("Interact");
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
		Assert.True(Vector3.Distance(closet.transform.position, player.transform.position) < 0.01f);

		WardenEnters();
		Transform board = GameObject.Find("Balance_component").transform;
		Assert.Same(board.GetChild(0), cam.transform.parent);

		Press("Interact");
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
		Assert.Null(GameObject.Find("Balance_component"));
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
		warden.transform.position = new Vector3(20f, 1f, 0f);
		Host.Step(1);
		Assert.False(hc.playingMinigame);
		Assert.Null(GameObject.Find("Balance_component"));
		Assert.Same(player.transform, cam.transform.parent);
		Assert.True(hide.hidden);
		Assert.Equal(CameraController.RotationAxes.CamOnly, Look.axes);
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
		body.angularVelocity = Vector3.zero;
		Host.Step(1);
		Assert.True(Vector3.Dot(body.angularVelocity, board.forward) > 0f);
		Host.SetButton("Minigames", true);
		Host.Step(5);
		Host.SetButton("Minigames", false);
		Assert.True(Vector3.Dot(body.angularVelocity, board.forward) < 0f);
		Assert.Equal(25, hc.alertWeight);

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

		board.rotation = Quaternion.LookRotation(board.forward);
		Host.Step(1);
		Assert.False(balance.DidLoose());
		Assert.Equal(55, hc.alertWeight);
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
		for (int i = 0; i < 5; i++) { Press("Minigames"); Assert.True(tunnel.DidLoose()); }
		Assert.Same(tunnel.missSound, tunnel.audio.clip);
		Host.Step(1);
		Assert.Equal(35, hc.alertWeight);

		Assert.True(Host.StepUntil(() => vig.tint.g > 0f, 300));
		float before = vig.intensity;
		Press("Minigames");
		Assert.False(tunnel.DidLoose());
		Assert.Same(tunnel.hitSound, tunnel.audio.clip);
		Assert.True(vig.intensity < before - 4f);

		warden.transform.position = new Vector3(20f, 1f, 0f);
		Host.Step(1);
		Assert.False(tunnel.startGame);
		Assert.Equal(Color.black, vig.tint);
		Assert.True(vig.intensity > 1f);
		Assert.True(Host.StepUntil(() => vig.intensity <= 0.375f, 500));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void UnderTableGamePutsItsMarkerOnItsDepthAndPushesItsBodyFromItsTarget()
	{
		Scene(new Vector3(0f, 1f, 0f), new Vector3(20f, 1f, 0f));
		UnderTable_minigame game = null;
		Host.Build(() =>
		{
			game = Make("Under table", new Vector3(0f, 0f, 20f)).AddComponent<UnderTable_minigame>();
			game.gameObject.AddComponent<Rigidbody>();
			game.mouse = Make("Cursor", Vector3.zero).transform;
		});
		Host.Step(2);
		Assert.Equal(20f, game.mouse.position.z, 3);
		Assert.True(game.rigidbody.velocity.z > 0f);
		Assert.Empty(Host.Errors);
	}
}
