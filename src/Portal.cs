/*
 * Renders and operates one or two pairs of see-through portals for the player. NewStart builds
 * screen-sized render textures, exit helper transforms turned 180°, two static portal cameras
 * cloned from the main camera, and materials that show those cameras' textures. Each LateUpdate,
 * HandlePortal fades each doorway by distance and briefly parents the player under the active
 * doorway to read its local pose. It then places the portal cameras to mirror the main camera
 * through the opposite doorway, and starts DoTeleport when the player moves from the front of a
 * doorway into it. thisPortal, set by PortalActivator's trigger, decides which doorway is active;
 * DoTeleport confirms the crossing against the doorway's bounds and calls a teleport method that
 * re-applies the player's local pose under the paired doorway.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Portal : BasePortal
{
	//--------enums
	public enum PortalEnabled {entrance, entrance_2, exit, exit_2}
	public enum WhoisOpeningTheDoor {player, warden, warden1}

	//--------fields
	const float minFadeDistance = 0.5f;
	const float gravity = -9.81f;

	public GameObject entrance;
	public GameObject entrance_2;

	public GameObject exit;
	public GameObject exit_2;

	/// <summary>
	/// Its rotation is applied to every camera-to-doorway offset in SetPortalTint before
	/// SetPortalCameraPosition converts them into a doorway's local axes.
	/// </summary>
	public Transform doublePortalTFM;
	/// <summary>
	/// When false, the second-pair transforms alias the first pair, while entranceRen_2, exitRen_2,
	/// portal_2GO and the second material stay unset.
	/// </summary>
	public bool hasPortalNextToIt = false;
	public Shader portalProjection;
	/// <summary>
	/// Compared by name against entrance, exit, entrance_2 and exit_2, so those names must differ;
	/// if two share a name, the first matching branch wins.
	/// </summary>
	public GameObject thisPortal;

	/// <summary>
	/// Static, so they are shared by every Portal; only the first NewStart that finds them null
	/// creates them, and its render textures are the ones they draw into.
	/// </summary>
	public static GameObject portalCameraGO;
	public static Transform portalCameraTFM;
	public static Camera portalCamera_2 = null;
	public static Camera portalCamera = null;

	public static GameObject portalCameraGO_2;
	public static Transform portalCameraTFM_2;

	private RenderTexture rendTex_entrance;
	private RenderTexture rendTex_Camera_2;

	/// <summary>
	/// exitTFM and exitTFM_2 are helper children of the exit objects, not their own transforms;
	/// entranceTFM and entranceTFM_2 are the entrance objects' transforms.
	/// </summary>
	private Transform entranceTFM;
	private Transform entranceTFM_2;
	private Transform exitTFM;
	private Transform exitTFM_2;
	private Renderer entranceRen;
	private Renderer entranceRen_2;
	private Renderer exitRen;
	private Renderer exitRen_2;
	private GameObject portal_1GO;
	private GameObject portal_2GO;

	private float distanceFromPortal;
	private float distanceFromPortal_2;
	public float maxFadeDistance = 10;

	/// <summary>
	/// Written by SetPortalTint and read by SetPortalCameraPosition within the same HandlePortal
	/// call.
	/// </summary>
	private Vector3 _exit_angleBetweenPortalCamera;
	private Vector3 _exit_angleBetweenPortalCamera_2;

	private Vector3 _exit_dirPortalToPlayer = new Vector3();
	private Vector3 _exit_dirPortalToPlayer_2 = new Vector3();

	private Vector3 _entrance_angleBetweenPortalCamera;
	private Vector3 _entrance_angleBetweenPortalCamera_2;

	private Vector3 _entrance_dirPortalToPlayer = new Vector3();
	private Vector3 _entrance_dirPortalToPlayer_2 = new Vector3();

	private Rigidbody rb;
	/// <summary>
	/// Player's position local to the active doorway from the previous entrance or exit pass; z
	/// &gt;= 0 there means the player was in front of that doorway.
	/// </summary>
	private Vector3 prevPlayerLocalPosition = Vector3.zero;
	private Vector3 prevPlayerLocalPosition_exit = Vector3.zero;
	/// <summary>
	/// World position at the end of the last LateUpdate or right after a teleport; DoTeleport
	/// samples the path between it and the current position.
	/// </summary>
	private Vector3 prevPosition = Vector3.zero;
	public GameObject characterMotor;
	public CharacterMotor characterMotorScript;

	private Vector3 playerVelocity;
	public float cameraZoffset;

	//--------methods
	public override void NewStart()
	{
		rendTex_entrance = new RenderTexture(Screen.width, Screen.height, 24);
		rendTex_entrance.name = "New Render tex entrance";
		
		rendTex_Camera_2 = new RenderTexture(Screen.width, Screen.height, 24);
		rendTex_Camera_2.name = "New Render tex second camera";

		cameraZoffset = mainCameraTFM.localPosition.z;

		portal_1GO = entrance;
		
		if(hasPortalNextToIt)
		{
			portal_2GO = entrance_2;
			entranceTFM_2 = entrance_2.transform;

			// The helper sits at the exit's origin, turned 180° about up; if the exit faces world
			// +Z, the helper faces -Z, so it serves as the far side's frame.
			GameObject exit_2_TFM = new GameObject("Exit_2 TFM");
			exitTFM_2 = exit_2_TFM.transform;
			exitTFM_2.parent = exit_2.transform;
			exitTFM_2.rotation = exit_2.transform.rotation;
			exitTFM_2.Rotate(Vector3.up * 180);
			exitTFM_2.localPosition = Vector3.zero;
		}

		GameObject exitTFM_1 = new GameObject("Exit TFM");

		entranceTFM = entrance.transform;
		exitTFM = exitTFM_1.transform;
		exitTFM.parent = exit.transform;
		exitTFM.rotation = exit.transform.rotation;
		exitTFM.Rotate(Vector3.up * 180);
		exitTFM.localPosition = Vector3.zero;

		// A single pair stands in for the second one, so the second-pair reads below find it.
		if(!hasPortalNextToIt)
		{
			entranceTFM_2 = entranceTFM;
			exitTFM_2 = exitTFM;
		}

		entranceRen = entrance.renderer;
		exitRen = exit.renderer;

		if(hasPortalNextToIt)
		{
			entranceRen_2 = entrance_2.renderer;
			exitRen_2 = exit_2.renderer;
		}

		#region rigidbody_creation
		// The added body is kinematic and ignores gravity, so it never moves the player; rb stays
		// null if a Rigidbody was already there.
		if(mainPlayer.GetComponent<Rigidbody>() == null)
		{
			mainPlayer.AddComponent<Rigidbody>();
			rb = mainPlayer.GetComponent<Rigidbody>();
			rb.isKinematic = true;
			rb.useGravity = false;
		}
		#endregion

		#region first_portal_camera
		// instantiate portal camera if it doesn't exist
		if(portalCameraGO == null)
		{
			// Cloning copies the main camera's settings; the components destroyed below are
			// removed at the end of the frame, as Destroy is deferred.
			portalCameraGO = Instantiate(mainCameraGO) as GameObject;	
			portalCameraGO.name = "Portal Camera ";
			portalCameraGO.tag = "Untagged";
			portalCameraGO.camera.targetTexture = rendTex_entrance;
			
			// camera transform cache
			portalCameraTFM = portalCameraGO.transform;
			
			portalCamera = portalCameraGO.camera;
			portalCamera.depth = 0;
			
			// remove components
			Destroy(portalCameraGO.GetComponent<AudioListener>());
			Destroy(portalCameraGO.GetComponent<CameraController>());
			Destroy(portalCameraGO.GetComponent<BloomAndLensFlares>());
			Destroy(portalCameraGO.GetComponent<VortexEffect>());
			Destroy(portalCameraGO.GetComponent<BlurVignetting>());
			Destroy(portalCameraGO.GetComponent<Vignetting>());
			Destroy(portalCameraGO.GetComponent<BlurEffect>());
			
			// Easier to make all layers visible and add the layer we want to cull from this camera via PortalRenderTexture, not here.
			portalCamera.cullingMask = ~(1 << LayerMask.NameToLayer("Cull from portal camera"));
		}
		#endregion

		#region second_portal_camera - <Essential>
		if(portalCameraGO_2 == null)
		{
			// Created even for a single pair, because SetPortalCameraPosition always moves
			// portalCameraTFM_2.
			portalCameraGO_2 = Instantiate(mainCameraGO) as GameObject;	
			portalCameraGO_2.name = "Portal Camera 2";
			portalCameraGO_2.tag = "Untagged";
			portalCameraGO_2.camera.targetTexture = rendTex_Camera_2;
			
			// camera transform cache
			portalCameraTFM_2 = portalCameraGO_2.transform;
			
			portalCamera_2 = portalCameraGO_2.camera;
			portalCamera_2.depth = 0;
			
			// remove components
			Destroy(portalCameraGO_2.GetComponent<AudioListener>());
			Destroy(portalCameraGO_2.GetComponent<CameraController>());
			Destroy(portalCameraGO_2.GetComponent<BloomAndLensFlares>());
			Destroy(portalCameraGO_2.GetComponent<VortexEffect>());
			Destroy(portalCameraGO_2.GetComponent<BlurVignetting>());
			Destroy(portalCameraGO_2.GetComponent<Vignetting>());
			Destroy(portalCameraGO_2.GetComponent<BlurEffect>());
			
			// Easier to make all layers visible and add the layer we want to cull from this camera via PortalRenderTexture, not here.
			portalCamera_2.cullingMask = ~(1 << LayerMask.NameToLayer("Cull from portal camera"));
		}
		#endregion

		// Has to follow the camera creation, since it reads the portal cameras' target textures.
		GetPortalMaterials();
		prevPosition = mainPlayerTFM.position;
	}

	/// <summary>
	/// Builds one material per pair from portalProjection; each entrance and its exit receive the
	/// same material instance, so both show the same camera texture.
	/// </summary>
	void GetPortalMaterials () 
	{
		Material[] portalMaterials = new Material[2];

		portalMaterials[0] = new Material(portalProjection);
		portalMaterials[0].SetTexture("_RenderToTex", portalCameraGO.camera.targetTexture);

		if(hasPortalNextToIt)
		{
			portalMaterials[1] = new Material(portalProjection);
			portalMaterials[1].SetTexture("_RenderToTex", portalCameraGO_2.camera.targetTexture);
		}
		
		//Assign materials to created Game Objects
		if(portal_1GO)
		{
			Material[] portalMaterial = new Material[1];
			portalMaterial[0] = portalMaterials[0];
			// Assigning a new one-element array replaces every material on the renderer with the
			// portal material.
			portal_1GO.GetComponent<MeshRenderer>().materials = portalMaterial;
		}
		
		// portal_2GO and portalMaterials[1] are only set when hasPortalNextToIt.
		if(portal_2GO)
		{
			Material[] portalMaterial_2 = new Material[1];
			portalMaterial_2[0] = portalMaterials[1];
			portal_2GO.GetComponent<MeshRenderer>().materials = portalMaterial_2;
		}
		
		if(exit)
		{
			Material[] portal_exitMat = new Material[1];
			portal_exitMat[0] = portalMaterials[0];
			exit.GetComponent<MeshRenderer>().materials = portal_exitMat;
		}
		
		if(exit_2 && hasPortalNextToIt)
		{
			Material[] portal_exitMat = new Material[1];
			portal_exitMat[0] = portalMaterials[1];
			exit_2.GetComponent<MeshRenderer>().materials = portal_exitMat;
		}
	}
	
	void LateUpdate()
	{
		// Unity's bool conversion is false for null and for a destroyed transform, so nothing runs
		// without a player.
		if(mainPlayerTFM == false)
			return;

		// Normalized input direction, not physical velocity; with no input Normalize yields zero,
		// so facingDot below is 0 and no crossing is detected.
		playerVelocity = mainPlayerTFM.forward * Input.GetAxis("Vertical") + mainPlayerTFM.right* Input.GetAxis("Horizontal");
		playerVelocity = Vector3.Normalize(playerVelocity);

		// Each doorway is handled twice per frame with the same prevPosition, since it is only
		// updated after the loop or by a teleport.
		for(int i = 0;i < 2;i++)
		{
			// When both passes reach SetPortalCameraPosition, the exit pass runs last, so its
			// placement is the one the cameras render with.
			HandlePortal(entranceRen, true);
			HandlePortal(exitRen, false);
		}
		prevPosition = mainPlayerTFM.position;
	}

	/// <summary>
	/// Runs one doorway for the active portal: tint, crossing check against the previous local
	/// position, then camera placement.
	/// </summary>
	void HandlePortal(Renderer theRenderer, bool isEntrance)
	{
		float[] fadeValues = SetPortalTint(theRenderer, isEntrance);

		RaycastHit forwardHit, backwardHit;

		Vector3 forward = mainPlayerTFM.TransformDirection(Vector3.forward);
		Vector3 backward = mainPlayerTFM.TransformDirection(Vector3.back);

		Physics.Raycast(mainPlayerTFM.position, forward, out forwardHit);
		Physics.Raycast(mainPlayerTFM.position, backward, out backwardHit);

		// The player is only processed while either fade value differs from 1.
		if(fadeValues[0] != 1 || fadeValues[1] != 1)
		{
			// Setting parent keeps the world pose, so the local values read next are the player's
			// pose relative to the doorway; the old parent is put back afterwards.
			Transform parentTFM = mainPlayerTFM.parent;
			
			// If thisPortal matches no doorway for this pass, the parent is unchanged and the
			// local values are relative to the original parent.
			if(isEntrance && thisPortal.name == entrance.name)
			{
				mainPlayerTFM.parent = entranceTFM;
			}
			else if(isEntrance == false && thisPortal.name == exit.name)
			{
				mainPlayerTFM.parent = exit.transform;
			}

		if(hasPortalNextToIt)
		{
			if(isEntrance && thisPortal.name == entrance_2.name)
			{
				mainPlayerTFM.parent = entranceTFM_2;
			}
			else if(isEntrance == false && thisPortal.name == exit_2.name)
			{
				mainPlayerTFM.parent = exit_2.transform;
			}
		}

		Vector3 localPosition = mainPlayerTFM.localPosition;
		Vector3 localEulerAngles = mainPlayerTFM.localEulerAngles;
		Vector3 localScale = mainPlayerTFM.localScale;

		// Negative when the input moves against the doorway's forward; forward (0,0,1) and input
		// straight along -Z give -1.
		float facingDot = Vector3.Dot(playerVelocity, thisPortal.transform.forward);

			// Entrance and exit handling each keep their own previous local position.
			if((isEntrance ? prevPlayerLocalPosition : prevPlayerLocalPosition_exit).z >= 0 && facingDot < 0)
			{
				// StartCoroutine runs DoTeleport at once up to its first yield, so any teleport
				// happens before the next line.
				StartCoroutine(DoTeleport(localScale, localPosition, localEulerAngles, isEntrance, thisPortal));
			}
			if(isEntrance) prevPlayerLocalPosition = localPosition; else prevPlayerLocalPosition_exit = localPosition;
			mainPlayerTFM.parent = parentTFM;

			SetPortalCameraPosition(isEntrance);
		}
	}

	/// <summary>
	/// Measures both pairs from the main camera, stores relative angles and offsets for
	/// SetPortalCameraPosition, and tints only the given renderer using fadeValues[0].
	/// </summary>
	float [] SetPortalTint(Renderer theRenderer, bool isEntrance)
	{
		float[] fadeValues = new float[2];

		if(isEntrance)
		{
			distanceFromPortal = Vector3.Distance(entranceTFM.position,mainCameraTFM.position);
			// The second-pair transforms are read without checking hasPortalNextToIt; a single pair
			// has them set to its own in NewStart.
			distanceFromPortal_2 = Vector3.Distance(entranceTFM_2.position,mainCameraTFM.position);

			// Euler angles are subtracted per axis; camera yaw 30 and doorway yaw 90 give
			// (0,-60,0).
			_entrance_angleBetweenPortalCamera = mainCameraTFM.eulerAngles - entranceTFM.eulerAngles;
			_entrance_angleBetweenPortalCamera_2 = mainCameraTFM.eulerAngles - entranceTFM_2.eulerAngles;

			// The entrance pass stores offsets from the exit helpers and the exit pass stores
			// offsets from the entrances; each camera placement reads the set written by the other
			// pass.
			_entrance_dirPortalToPlayer = mainCameraTFM.position - exitTFM.position;
			_entrance_dirPortalToPlayer = Quaternion.Euler(doublePortalTFM.rotation.eulerAngles) * _entrance_dirPortalToPlayer;
			_entrance_dirPortalToPlayer_2 = mainCameraTFM.position - exitTFM_2.position;
			_entrance_dirPortalToPlayer_2 = Quaternion.Euler(doublePortalTFM.rotation.eulerAngles) * _entrance_dirPortalToPlayer_2;
		}
		else
		{
			distanceFromPortal = Vector3.Distance(exitTFM.position,mainCameraTFM.position);
			distanceFromPortal_2 = Vector3.Distance(exitTFM_2.position,mainCameraTFM.position);

			_exit_angleBetweenPortalCamera = mainCameraTFM.eulerAngles - exitTFM.eulerAngles;
			_exit_angleBetweenPortalCamera_2 = mainCameraTFM.eulerAngles - exitTFM_2.eulerAngles;

			_exit_dirPortalToPlayer = mainCameraTFM.position - entranceTFM.position;
			_exit_dirPortalToPlayer = Quaternion.Euler(doublePortalTFM.rotation.eulerAngles) * _exit_dirPortalToPlayer;
			_exit_dirPortalToPlayer_2 = mainCameraTFM.position - entranceTFM_2.position;
			_exit_dirPortalToPlayer_2 = Quaternion.Euler(doublePortalTFM.rotation.eulerAngles) * _exit_dirPortalToPlayer_2;
		}

		fadeValues[0] = MathHelper.GetRangePercentage(minFadeDistance, maxFadeDistance, distanceFromPortal); 
		fadeValues[1] = MathHelper.GetRangePercentage(minFadeDistance, maxFadeDistance, distanceFromPortal_2);

		// Alpha is a quarter of the fade value, so a fade of 1 gives 0.25 and a fade of 0 gives 0.
		theRenderer.materials[0].SetColor("_TintColor", new Color(0, 0, 0, fadeValues[0]/4));
		return fadeValues;
	}

	/// <summary>
	/// Rotation is the destination frame times the stored relative angle; position is the stored
	/// offset turned into the source doorway's local axes and added to the destination's world
	/// position.
	/// </summary>
	void SetPortalCameraPosition(bool isEntrance)
	{
		if(isEntrance)
		{
			portalCameraTFM.rotation = exitTFM.rotation * Quaternion.Euler(_entrance_angleBetweenPortalCamera);
			portalCameraTFM.position = entranceTFM.InverseTransformDirection(_exit_dirPortalToPlayer) + exitTFM.position;

			portalCameraTFM_2.rotation = exitTFM_2.rotation * Quaternion.Euler(_entrance_angleBetweenPortalCamera_2);
			portalCameraTFM_2.position = entranceTFM_2.InverseTransformDirection(_exit_dirPortalToPlayer_2) + exitTFM_2.position;
		}
		else
		{
			portalCameraTFM.rotation = entranceTFM.rotation * Quaternion.Euler(_exit_angleBetweenPortalCamera);
			portalCameraTFM.position = exitTFM.InverseTransformDirection(_entrance_dirPortalToPlayer) + entranceTFM.position;

			Debug.DrawRay(entranceTFM_2.position, _entrance_dirPortalToPlayer_2, Color.black);
			portalCameraTFM_2.rotation = entranceTFM_2.rotation * Quaternion.Euler(_exit_angleBetweenPortalCamera_2);
			portalCameraTFM_2.position = exitTFM_2.InverseTransformDirection(_entrance_dirPortalToPlayer_2) + entranceTFM_2.position; 
		}
	}

	/// <summary>
	/// Confirms that the player's recent path passes through the doorway, then teleports through
	/// the pair named by thisPortal.
	/// </summary>
	IEnumerator DoTeleport(Vector3 localScale, Vector3 localPosition, Vector3 localEulerAngles, bool isEntrance, GameObject thisPortal)
	{
		Vector3 curPosition = mainPlayerTFM.position;
		bool isInBounds = false;
		bool isInBounds_2 = false;

		Bounds portalBounds = new Bounds();
		Bounds portalBounds_2 = new Bounds();

		if(isEntrance == true)
		{
			portalBounds = entranceRen.bounds;

			if(hasPortalNextToIt)
				portalBounds_2 = entranceRen_2.bounds;
		}
		else
		{
			portalBounds = exitRen.bounds;

			if(hasPortalNextToIt)
				portalBounds_2 = exitRen_2.bounds;
		}

		/*To expand the bounds in x and z direction slightly so that fairly smooth player's fade transition. 
		  We need this because the portal culling can't be relied completely on Z-axis.
		*/
		portalBounds.Expand(new Vector3(1,0,2));
		// Expand adds to the size, so each box grows by 0.5 on either side in x and by 1 on either
		// side in z.
		portalBounds_2.Expand(new Vector3(1,0,2));

		// Samples in steps of 0.1 from the current position back toward prevPosition; the first
		// pair is checked first at each step, and the first hit ends the search.
		for(float inc = 0;inc < 1.0f;inc += 0.1f)
		{
			Vector3 incPosition = Vector3.Lerp(curPosition,prevPosition, inc);

			if(portalBounds.Contains(incPosition))
			{
				isInBounds = true;
				break;
			}
			else if(hasPortalNextToIt && portalBounds_2.Contains(incPosition))
			{
				isInBounds_2 = true;
				break;
			}
		}

		// The player must also now sit below 0.5 in local z: 0.4 passes, while 0.6 does not.
		if((isInBounds == true || isInBounds_2 == true) && localPosition.z < minFadeDistance)
		{
			print ("Local position of: " + localPosition.z);

			// Each dot is reduced to a sign: doorways facing the same general way give 1, while
			// opposite or perpendicular ones (dot 0) give -1.
			float dotProduct = Vector3.Dot(entranceTFM.forward,exitTFM.forward);
			float dotProduct_2 = Vector3.Dot(entranceTFM_2.forward,exitTFM_2.forward);

			dotProduct = dotProduct > 0 ? 1 : -1;
			dotProduct_2 = dotProduct_2 > 0 ? 1 : -1;

			// The second-pair branches are reached only when hasPortalNextToIt and no first-pair
			// name matched.
			if(isEntrance == true && thisPortal.name == entrance.name)
			{
				TeleportThroughEntrances(localScale, mainPlayerTFM.position, exitTFM, exit, localPosition, localEulerAngles, dotProduct);
			}
			else if(isEntrance == false && thisPortal.name == exit.name)
			{
				TeleportThroughExits(localScale,mainPlayerTFM.position, entranceTFM, entrance, localPosition, localEulerAngles, dotProduct);
			}
			else if(hasPortalNextToIt && isEntrance == true && thisPortal.name == entrance_2.name)
			{
				TeleportThroughEntrances(localScale, mainPlayerTFM.position, exitTFM_2, exit_2, localPosition, localEulerAngles, dotProduct_2);
			}
			else if(hasPortalNextToIt && isEntrance == false && thisPortal.name == exit_2.name)
			{
				TeleportThroughExits(localScale, mainPlayerTFM.position, entranceTFM_2, entrance_2, localPosition, localEulerAngles, dotProduct_2);
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Re-applies the saved local pose under the exit helper, with x multiplied by the sign and z
	/// pulled back, then detaches the player, keeping the new world pose.
	/// </summary>
	void TeleportThroughEntrances(Vector3 localScale,Vector3 mainPlayerPosition,Transform portal, GameObject portalGO,Vector3 localPosition, Vector3 localEulerAngles, float dotProduct)
	{
		float zOffset = 0;

		// Pull-back is 0.6 when moving backward and 0.3 otherwise; local (0.2,1,0.1) with sign -1
		// and forward input becomes (-0.2,1,-0.2).
		zOffset = Input.GetAxis("Vertical") < 0 ? 0.6f : 0.3f; 

		Debug.Log("Teleported exit_2.name: " + portalGO.name + " : " + Time.time);

		mainPlayerTFM.parent = portal;

		print("Entrance dot product: " + dotProduct);

		Vector3 newLocalPosition = new Vector3((dotProduct * localPosition.x) ,localPosition.y, localPosition.z - zOffset);
		mainPlayerTFM.localPosition = newLocalPosition;

		mainPlayerTFM.localPosition = newLocalPosition;
		mainPlayerTFM.localEulerAngles = localEulerAngles;
		mainPlayerTFM.localScale = localScale;

		mainPlayerTFM.parent = portalGO.transform;	
		// The player ends as a root object whatever its parent was before the teleport.
		mainPlayerTFM.parent = null;
		// The later passes of this frame sample the path from here, not back through the doorway.
		prevPosition = mainPlayerTFM.position;
	}

	/// <summary>
	/// Same placement under the entrance, whose own transform is turned 180° meanwhile; the player
	/// is its child during the first turn, so the player's rotation turns with it.
	/// </summary>
	void TeleportThroughExits(Vector3 localScale,Vector3 mainPlayerPosition, Transform portal, GameObject portalGO, Vector3 localPosition, Vector3 localEulerAngles, float dotProduct)
	{
		float zOffset = 0;

		zOffset = Input.GetAxis("Vertical") < 0 ? 0.6f : 0.3f; 

		Debug.Log("Teleported:entrance_2.name: " + portalGO.name + " : " + Time.time);

		mainPlayerTFM.parent = portal;

		mainPlayerTFM.localScale = localScale;
		mainPlayerTFM.localEulerAngles = localEulerAngles;
		portal.Rotate(Vector3.up * 180); // Temporary solution. Need to find a way to rotate when altering the dot product positive instead of this.

		Vector3 newLocalPosition = new Vector3((dotProduct * localPosition.x) ,localPosition.y, localPosition.z - zOffset);
		print("Exit dot product: " + dotProduct);
		// Position is set after the turn, so it is taken in the reversed frame; the player is
		// detached before the entrance turns back, keeping that reversed pose.
		mainPlayerTFM.localPosition = newLocalPosition;

		mainPlayerTFM.parent = portalGO.transform;
		mainPlayerTFM.parent = null;
		portal.Rotate(Vector3.up * 180); // Temporary solution. Need to find a way to rotate when altering the dot product positive instead of this.
		prevPosition = mainPlayerTFM.position;
	}

	/// <summary>
	/// Draws the "Portal" icon at each doorway in the editor; before NewStart has run the
	/// transforms are null and nothing is drawn.
	/// </summary>
	void OnDrawGizmos()
	{
		if(entranceTFM && exitTFM)
		{
			Gizmos.DrawIcon(entranceTFM.position, "Portal");
			Gizmos.DrawIcon(exitTFM.position, "Portal");
		}

		// With a single pair these alias the first pair's transforms, so the same two icons are
		// drawn again.
		if(entranceTFM_2 && exitTFM_2)
		{
			Gizmos.DrawIcon(entranceTFM_2.position, "Portal");
			Gizmos.DrawIcon(exitTFM_2.position, "Portal");
		}
	}
}
