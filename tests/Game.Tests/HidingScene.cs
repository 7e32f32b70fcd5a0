/*
 * Builds, as plain GameObjects, a player with its hiding and camera components, two rooms, a
 * closet and a bed, the Balance and tunnel minigames and one warden, and keeps handles to them in
 * protected fields for derived tests. Objects must run inside Host.Build or a registered scene;
 * Scene does that and then steps one frame. Each spot's outer target carries a tag, and
 * HideController.miniGames maps the same tags, Standing and Lying, to the Balance and tunnel
 * games, so the spot the player enters decides which game runs.
 */
using System.Linq;
using UnityEngine;

/// <summary>The hiding scene: a bedroom and a hallway, the player with hiding and its camera, a closet (Balance game) and a bed (tunnel vision), a warden registered with HideController.</summary>
public abstract class HidingSceneTest : EngineTest
{
	/// <summary>
	/// Set only by Objects, so they stay null in a test that never builds the scene.
	/// </summary>
	protected GameObject player, girl, warden;
	protected Camera cam;
	protected Hide hide;
	protected HideController hc;
	protected HidingPlace closet;
	protected Balance_minigame balance;
	protected AltTunnelVision tunnel;

	/// <summary>
	/// The parent is set before the world position, so the object ends at the given world point
	/// whatever the parent's transform is.
	/// </summary>
	protected static GameObject Make(string name, Vector3 position, Transform parent = null, string tag = "Untagged", int layer = 0)
	{
		GameObject go = new GameObject(name) { tag = tag, layer = layer };
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Mono clip at 1000 samples per second, so the sample count is seconds times 1000: 0.5 s gives
	/// 500 and 3 s gives 3000.
	/// </summary>
	static AudioClip Sound(string name, float seconds = 0.5f) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false, false); }

	static void Clips(Animation anim, WrapMode wrap, params string[] names)
	{
		// Each clip is added under its own name with a 1 s length, and that name is what the tests
		// pass to IsPlaying.
		foreach (string n in names) anim.AddClip(new AnimationClip { name = n, length = 1f, wrapMode = wrap }, n);
	}

	static Transform Room(string name, Vector3 centre)
	{
		GameObject room = Make(name, centre, null, "Room");
		room.AddComponent<Room>();
		// The floor is one unit thick and sits half a unit below the centre, so its top is level
		// with the centre; the 10 by 10 boxes at x 0 and x 20 keep the two rooms' floors apart,
		// from -5 to 5 and from 15 to 25.
		Make(name + " Floor", centre + Vector3.down * 0.5f, room.transform, "Untagged", LayerMask.NameToLayer("Ground"))
			.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
		return room.transform;
	}

	/// <summary>A spot with two approach points: the outer one picks the minigame by its tag, the inner one holds the animations.</summary>
	static HidingPlace Spot(string name, Transform room, HidingPlace.HidingPlaceType type, Vector3 at, string gameTag, PlayerAnimationHandler.PlayerAnimations enter, PlayerAnimationHandler.PlayerAnimations exit)
	{
		GameObject go = Make(name, at, room, "Untagged", LayerMask.NameToLayer("Interactable"));
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Shifted half a unit forward: for the closet at z 1.6 the box runs from z 1.7 to 2.5.
		box.center = new Vector3(0f, 0f, 0.5f);
		box.size = new Vector3(1.5f, 2f, 0.8f);
		HidingPlace place = go.AddComponent<HidingPlace>();
		place.hidingPlaceType = type;
		// 1.5 units behind the spot, for example (0, 1, 0.1) for the closet.
		place.wardenGoTo = Make(name + " Search", at + Vector3.back * 1.5f, go.transform).transform;
		// Only closets get a door animation, and it is the spot's only Animation, which the tests
		// reach with GetComponentInChildren<Animation>.
		if (type == HidingPlace.HidingPlaceType.closet)
			Clips(Make("Cupboard", at, go.transform).AddComponent<Animation>(), WrapMode.Once, "DoorClosetOpen", "DoorClosetClose");
		Target inner = Make(name + " In", at, go.transform, "Untagged").AddComponent<Target>();
		inner.nr = 1;
		// Turned 180 degrees about Y so the hidden player faces back out toward negative z.
		inner.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		inner.EnterAnimation = enter;
		inner.ExitAnimation = exit;
		// Listed first in targetPoints and linked to the inner point through nextTarget, so the
		// approach goes outer then inner.
		Target outer = Make(name + " Out", at + Vector3.back * 0.8f, go.transform, gameTag).AddComponent<Target>();
		outer.nextTarget = inner.transform;
		place.targetPoints = new[] { outer.transform, inner.transform };
		return place;
	}

	/// <summary>The scene's objects, made inside a Host.Build or a registered scene.</summary>
	protected void Objects(Vector3 playerAt, Vector3 wardenAt)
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
		// ClampForever keeps the enter clips counted as playing after their end, while the exit
		// and lean clips stop.
		Clips(anim, WrapMode.ClampForever, "EnterCloset", "EnterTable", "EnterSofa");
		Clips(anim, WrapMode.Once, "ExitCloset", "ExitTable", "ExitSofa", "girl_lean_left", "girl_lean_right");
		girl.AddComponent<AudioSource>();
		// Its single sound is the clip that the closet test finds, named EnterCloset, on the
		// girl's AudioSource.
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

		// The tests find this by name while a game runs and expect the camera to be parented to
		// its Board child.
		GameObject board = Make("Balance_component", Vector3.zero);
		board.AddComponent<Rigidbody>();
		Make("Board", Vector3.zero, board.transform);
		GameObject games = Make("Minigames", Vector3.zero);
		balance = games.AddComponent<Balance_minigame>();
		// Two sources on the same object; the tests read the second as the one that plays fail
		// sounds.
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

		// Tests start it at (20, 1, 0), over the hallway floor, and move it over the bedroom floor
		// to bring it into the player's room.
		warden = Make("Warden", wardenAt, null, "Warden");
		warden.AddComponent<RegisterWithHideController>();
	}

	protected void Scene(Vector3 playerAt, Vector3 wardenAt)
	{
		Host.Build(() => Objects(playerAt, wardenAt));
		Host.Step(1);
	}

	protected static void Press(string button)
	{
		// Down for exactly one step and released afterwards, so the next step sees the button up
		// again.
		Host.SetButton(button, true);
		Host.Step(1);
		Host.SetButton(button, false);
	}
}
