using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Chooses the approach point for a hiding spot, sets camera limits for it, and runs the spot's
/// minigame when a guard shares the player's room. The result drives the search weight.
/// </summary>
public class HideController : MonoBehaviour
{
	//the weight of the alert
	public int alertWeight = 25;
	/// <summary>
	/// Cleared when the player leaves hiding, so alert weight only feeds a search assigned during
	/// the current hide.
	/// </summary>
	public PerformStandardSearch searchPoint;

	//All the minigames should live here
	//The tag of the minigame is the first field, the gamescript goes into the second field
	[System.Serializable]
	public class Minigames
	{
		//The tag of this game is the gameobject you must get close too inorder to enter it
		public string triggerTag;

		//the script of the thing -  this is a instance of the mingames class we are creating so that we can tag the games
		public Minigame gameScript;
	}

	//The delay before the mingame begins after entering the hidingspot
	public float miniGameDelay;
	
	//A array of our minigames and their respective tags
	public Minigames[] miniGames;

	//If the player is already in a minigame
	public bool playingMinigame;

	//We use this bool, to determine if the player needs to have the minigame displayed in the corner
	//The moment weV recognized that we are hiding in a hispar, which has its own minigame then StartMiniGame () = true for a couple of secs
	//after that it turns to  false once we are done doing the initial minigame (The list, showing the prompts in the corner)
	public bool startMinigameTutorial;

	//The currently active minigame in the hidingspot
	private Minigame currentMinigame;

	//The animations for the player
	private PlayerAnimationHandler animationHandler;

	//The list of hides the player has already visited
	private List<string> playedMiniGames;

	//The different variables we are loading into, to be able to contain the restcriting angles for the players hiding spot
	private Hide hide;

	//Game states
	private PauseGame pausedGame;

	/// <summary>
	/// Tag of the approach point used, which selects the minigame and the one-time tutorial.
	/// </summary>
	private string currentGameTag;

	//Used to be able to exit the hispar
	private GameObject currentHidingSpot;

	//The effects of hiding
	private EffectController effectController;

	//To handle the the rotation of the camera during hiding

	private CameraController camController;

	//the different angles
	private float oldMinY;

	private float oldMaxY;

	private float oldMinX;

	private float oldMaxX;

	//this is the current warden we are "in sight of", in order to player animations for them, its used to determine when to stop and exit the hiding spot on
	//the player part
	//Also its used on the AI part, to determine if he should go towards a certain position to catch the player (must be visible from that hiding spot)
	private GameObject currentWarden;
	private Room currentPlayerRoom;

	private TutorialController tutorial;

	//list of all visible wardens to the player
	public List<GameObject> listOfWardens = new List<GameObject>();

    //Is to make sure that the player cannot hide when standing in a light beam
    private bool canHide = true;

	public float TimeBeforeCanExitOnTutorial =5;

	/// <summary>
	/// The camera limits captured here are the ones ResetCameraAngles restores after every hide.
	/// </summary>
	void Start()
	{
		hide = GetComponent<Hide>();
		tutorial = GetComponent<TutorialController>();
		playedMiniGames = new List<string>();
		effectController = GetComponent<EffectController>();
		camController = Camera.main.GetComponent<CameraController>();
		pausedGame = GetComponent<PauseGame>();
		animationHandler = GameObject.FindGameObjectWithTag("Girl").GetComponent<PlayerAnimationHandler>();
		oldMinX = camController.minimumX;
		oldMaxX = camController.maximumX;
		oldMinY = camController.minimumY;
		oldMaxY = camController.maximumY;
		

	}
	void Update()
	{
		//if the input button was down for hiding then try to stop hiding
		if (Input.GetButtonDown("Interact") && hide.hidden && !pausedGame.pauseGame && !startMinigameTutorial)
		{
			// A pending delayed start is cancelled so the minigame cannot begin after the player
			// has already left the spot.
			CancelInvoke("StartUpGame");
			if (currentMinigame != null)
			{
				currentMinigame.StopGame();
			}
			hide.StartMovement();
			// Lean and interaction were turned off on entering; they are turned back on here.
			GetComponent<LeanToTheSide>().enabled = true;
			gameObject.GetComponentInChildren<PlayerInteracter>().enabled = true;
			playingMinigame = false;
			currentMinigame = null;
			searchPoint = null;
			ResetCameraAngles();
		}

		//This checks if we enter a hidingspot and have set off our hiding spot
		//since we only check for our own minigame at a spot, We have to make sure the minigame is unique to the spot and not to someway in the map
		if (startMinigameTutorial && hide.hidden && !hide.isMoving && !playingMinigame)
		{
			// The tutorial route starts the game without a guard present; playingMinigame stops
			// this from firing again during the same hide.
			StartUpTutorial();
			Invoke("StartUpGame", miniGameDelay);
			playingMinigame = true;
		}

		//This checks if we are currently hiding in a spot
		//We use a different restriction here, since the wardens may not have their currentRoom as their actuall room
		//therefore we on these wardens come in sight of a warden we check if they are in the same room as the player, 
		//since we are checking the minigame is only called once, due to the list of hidingspots
		if (hide.hidden && !hide.isMoving && !playingMinigame)
		{
			// Destroyed guards remain in the list as null-equal entries and are skipped.
			foreach (GameObject aWard in listOfWardens)
			{
				if(!aWard)
					continue;
				Room wardenRoom = Room.FindCurrentRoom(aWard.transform.position);
				// Only the first guard found in the same room is tracked; a later room change by
				// that guard is what ends the game.
				if (currentPlayerRoom == wardenRoom)
				{
					currentWarden = aWard;
					StartUpTutorial();
					Invoke("StartUpGame", miniGameDelay);
					playingMinigame = true;
					break;
				}
				
			}
		}

		//if we are playing a minigame and its not null, then call its StayGame() method - This is for resetting variables to make sure that we dont show the wrong prompts to the player
		//We also check if the player is still in the same hidingspot, since we allow every hidingspot to roam around.
		//But every time we are in a new room, to determine if they are in the same room, as the player we use a list
		//since the player must be in sight of the warden to start the miniGame process, by staying in the room, it will not reproduce 
		//the miniGame, but if the player then leave the room, we exit the gameloop
		if(playingMinigame && currentMinigame != null)
		{
			// The minigame's weight is clamped to 25 to 60 before being passed to the search. E.g.
			// 80 becomes 60 and 10 becomes 25.
			alertWeight = currentMinigame.GetCurrentWeight();
			alertWeight = Mathf.Clamp(alertWeight, 25, 60);
			if (searchPoint != null)
			{
				searchPoint.searchWeight = alertWeight;
			}

			//We are checking if we left the current players room, if yes then exit the gameloop
			if(currentWarden != null && Room.FindCurrentRoom(currentWarden.transform.position) != currentPlayerRoom)
			{
				// When the tracked guard leaves the room the game stops; with playingMinigame
				// cleared, another guard in the room can start it again.
				currentMinigame.StopGame();
				// A start still pending for a guard that has already left is cancelled with it.
				CancelInvoke("StartUpGame");
				playingMinigame = false;
				currentWarden = null;
			}
		}

	}


	//Function used for initializing our tutorial - Since we only want this to happen once per hidingspot, we use a list
	//that tells us if we have already visited it, therefore no need to check for it again
	private void StartUpTutorial()
	{

		// Each game tag shows its tutorial only once per session of this component.
		if (!playedMiniGames.Contains(currentGameTag))
		{
			tutorial.StartMinigame(currentGameTag);
			playedMiniGames.Add(currentGameTag);
		}
	}

	//Function for resetting our camera angles
	public void ResetCameraAngles()
	{
		camController.minimumX = oldMinX;
		camController.maximumX = oldMaxX;
		camController.minimumY = oldMinY;
		camController.maximumY = oldMaxY;
	}

	//Function for starting our hiding procedure, in the Hide.cs we determine where we are going and the likes
	//The reason why we are doing it here is, because the hide script does not know about the animations nor the hidingspot script
	//and the hide also doesnt know anything about the minigame, so we do everything here instead
	public void StartMovement(HidingPlace currentHiding)
	{
		
		//We want to know if we should play any start animation with our cupboard or not
		Transform cupboard = currentHiding.transform.FindChild("Cupboard");

		// Spots without a "Cupboard" child keep whatever hiding animation was set before.
		if (cupboard != null)
		{
			animationHandler.SetCurrentHidingAnimation(cupboard.animation);
		}
        
		//Make sure that the players cant hide, if they are in a lightbeam or being chased
        canHide = true;
		// Hiding is refused while any enemy sees the player or the player is caught.
		if(GameState.Instance.enemiesSeeingPlayer > 0 || PlayerState.Instance.currentState == PlayerState.State.caught)
            canHide = false;

		if(canHide)
        {
		PlayerState.Instance.currentState = PlayerState.State.hiding;
		//If we have the dizzy effect on then turn it off
		effectController.StopEffect(EffectController.Effect.dizzy);
		
		
		
		
		
		//Since we are not turning back around we are using the leanright/left so we can lean a bit towards the side we are hiding behind
		//This is so that when the player swaps camerarotation, he doesnt snap the camera to wherever hes facing (since its also part of the lean system)
		GetComponent<LeanToTheSide>().enabled = false;
		gameObject.GetComponentInChildren<PlayerInteracter>().enabled = false;
		
		
		//The vectors holding the distance between the player and the transition points
		//Fist vector is the current Target we are going towards, Second is the next target - We want to tell the order the player should approach the hidingSpot
		//To ensure the best look, first = the player is behind the transition, second back line.
		// first, second  - -

		
		//Find the current room we are in
		currentPlayerRoom = Room.FindCurrentRoom(transform.position);
			
			
		//The target we are going to approach the hidingspot from, not nessesarily the one we calulcated with
		Transform tempTarget = null;

			// At least two approach points are required; with fewer, First() on the remaining list
			// throws.
			List<Transform> sortedTargets = new List<Transform>(currentHiding.targetPoints.OrderBy(x => Vector3.Distance(transform.position, x.transform.position)));
			//Find the two closest targets, 
			Transform closestTarget = sortedTargets.First();
			sortedTargets.Remove(sortedTargets.First());
			Transform secondTarget = sortedTargets.First();
			
			//get the number of our two targetpoints
			int closestTargetNumber = closestTarget.GetComponent<Target>().nr;
			int secondTargetNumber = secondTarget.GetComponent<Target>().nr;
			
			//see if the player is behind the target compared to the other target point he has to hit
			Vector3 dirToTarget = transform.position - closestTarget.position;
			// Negative when the closest point lies ahead of the player's facing.
			float behind = Vector3.Dot(dirToTarget, transform.forward);


			//we want the target that got the lowest number (this is to ensure that we first hit the point behind the transition)
			tempTarget = secondTarget;
			// This picks the lower-numbered point of the two nearest except when the player faces
			// the closest point and it has the higher number. E.g. closest nr 2 ahead of the
			// player, second nr 1 gives 1.
			if (behind < 0 && closestTargetNumber < secondTargetNumber)
				tempTarget = closestTarget;
			else if(secondTargetNumber >= closestTargetNumber)
				tempTarget = closestTarget;
				

		// Always true here, since tempTarget is assigned on every branch above.
		if (tempTarget != null)
		{
			//Set our current tag, to determine which miniGame we should be showing the user
			currentGameTag = tempTarget.tag;
			
			//Set the player to Not be hiding
			hide.hidden = false;
			
			//make the first target and then the whole chain out of it
			hide.StartAssigningTargets(tempTarget);
			
			//Tell hide it should start moving now
			hide.StartMovement();
			
			
			
			//Get the max and min allowed rotation and apply it to the camera to create the restriction of rotation for this specific hiding spot
			camController.minimumX = currentHiding.minXViewingAngle;
			// The spot's own viewing limits replace the global ones until ResetCameraAngles runs
			// on exit.
			camController.maximumX = currentHiding.maxXViewingAngle;
			camController.minimumY = currentHiding.minYViewingAngle;
			camController.maximumY = currentHiding.maxYViewingAngle;
		}
        }

	}

	//If we stop hiding, then stop the minigame with this function
	public void StopMiniGame()
	{
		// Throws if no minigame has started yet.
		currentMinigame.StopGame();
	}

	public void StopTutorial()
	{
		startMinigameTutorial = false;
	}
	//function for making the game and starting it, used when the movement towards the hidingspot is done
	//one problem is that we call two functions in the first if statement of the update method
	public void StartUpGame()
	{
		//Make an interation to find the game
		//In some circumstances we dont recognize the tags, or it cannot find the thing
		foreach (Minigames aGame in miniGames)
		{
			//Find the correct game by comparing our current tag, with the ones we have in our list
			//this was neccesary since we want to destroy the object  on exit of hiding
			if (aGame.triggerTag == currentGameTag)
			{
				// Only the first entry whose trigger tag matches the current tag is used; with no
				// match nothing starts.
				currentMinigame = aGame.gameScript;
				currentMinigame.StartGame();
				playingMinigame = true;

				// With the tutorial showing, exiting stays blocked for TimeBeforeCanExitOnTutorial
				// seconds, since Update ignores the interact button while startMinigameTutorial is
				// set.
				if(tutorial.enabled && startMinigameTutorial)
					Invoke("StopTutorial", TimeBeforeCanExitOnTutorial);
				else
				{
					StopTutorial();
				}
				break;
			}
		}

	}

}
