using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A portal that can be activated and teleport the player from one spot to another
/// </summary>
public class SinglePortal : BasePortal {

    /// <summary>
    /// Distance from the portal when the fade starts to out when getting closer
    /// </summary>
    private const float minFadeDistance = 0.5f;
    /// <summary>
    /// The speed at which the player is pulled towards upwards vector of the portal they're standing in
    /// </summary>
    private const float gravity = -9.81f;

    /// <summary>
    /// Portal the player enters; LateUpdate always runs both this and the exit through
    /// HandlePortal.
    /// </summary>
    public GameObject entrance;
    public GameObject thisPortal;
    public bool isStaircase = false;
    public bool hallwayPortal = false;

    private Transform entranceTFM;
    private Renderer entranceRen;
    public GameObject exit;
    private Transform exitTFM;
    private Renderer exitRen;

    public bool dontTeleport = false;

    private RenderTexture rendTex_entrance;

    public Shader portalProjection;

    public GameObject currentRoomCheck;
    private Vector3 playerVelocity;

    public static Camera portalCamera = null;
    public static GameObject portalCameraGO = null;
    public static Transform portalCameraTFM = null;

    public static List<GameObject> portalObjects = new List<GameObject>();

    private Rigidbody rb;

    private Vector3 _entrance_angleBetweenPortalCamera;
    private Vector3 _entrance_dirPortalToPlayer;
    private Vector3 _exit_angleBetweenPortalCamera;
    private Vector3 _exit_dirPortalToPlayer;
    public Transform singlePortalTFM;
    public float cameraZoffset;

    public float teleportThreshold = 0.2f;
    public float cameraOffset = 0.17f;
    public float scaleBackwardOffset = 2.0f;
    public bool oneShotPortal = true; // get rid of portal after teleport
    public float maxFadeDistance = 12;
    public float portalSize = 1.0f;

    private Vector3 prevPlayerLocalPosition = Vector3.zero;
    private Vector3 prevPlayerLocalPosition_exit = Vector3.zero;
    private Vector3 prevPosition = Vector3.zero;
    private float teleportTime = 0;

    /// <summary>
    /// Builds the exit child transform, render texture and materials, and makes one shared portal
    /// camera that every SinglePortal reuses.
    /// </summary>
    public override void NewStart()
    {
        GameObject exitTransform = new GameObject("Exit TFM");
        cameraZoffset = mainCameraTFM.localPosition.z;

        rendTex_entrance = new RenderTexture(Screen.width, Screen.height, 24);
        rendTex_entrance.name = "New Render tex entrance";

        entranceTFM = entrance.transform;

        // Add a child to the exit TFM and set its position and rotation equal to the parent portal.
        // This is so when we teleport the player, they get teleported to the same relative position
        exitTFM = exitTransform.transform;
        exitTFM.parent = exit.transform;
        exitTFM.rotation = exit.transform.rotation;
        exitTFM.Rotate(Vector3.up * 180);
        exitTFM.localPosition = Vector3.zero;

        entranceRen = entrance.renderer;
        exitRen = exit.renderer;

        // Remove colliders on entrance and exit portals
        if(entrance.collider != null)
            Destroy(entrance.collider);
        if(exit.collider != null)
            Destroy(exit.collider);

        // Only the first portal to start creates the camera, so its target texture is that
        // portal's render texture, and later portals' materials sample it too.
        if (portalCameraGO == null)
        {
            portalCameraGO = Instantiate(mainCameraGO) as GameObject;
            portalCameraGO.name = "Portal Camera";
            portalCameraGO.tag = "PortalCamera";
            portalCameraTFM = portalCameraGO.transform;
            portalCamera = portalCameraGO.camera;

            portalCamera.depth = 0;

            portalCameraGO.camera.targetTexture = rendTex_entrance;

            // Remove unnecessary camera scripts
            Destroy(portalCameraGO.GetComponent<AudioListener>());
            Destroy(portalCameraGO.GetComponent<CameraController>());
            Destroy(portalCameraGO.GetComponent<BloomAndLensFlares>());
            Destroy(portalCameraGO.GetComponent<VortexEffect>());
            Destroy(portalCameraGO.GetComponent<BlurVignetting>());
            Destroy(portalCameraGO.GetComponent<Vignetting>());
            Destroy(portalCameraGO.GetComponent<BlurEffect>());
        }

        // The culling mask is shared by all portals, so whichever portal set it last wins;
        // OnEnable sets it again when a portal is switched on.
        if(!hallwayPortal)
            portalCamera.cullingMask = ~(1 << LayerMask.NameToLayer("Cull from portal camera"));
        else
            portalCamera.cullingMask = ~(1 << LayerMask.NameToLayer("Cull from portal camera 2"));


        // A kinematic body is added only when the player has none, so rb stays unset if a
        // Rigidbody already exists.
        if (mainPlayer.GetComponent<Rigidbody>() == null)
        {
            mainPlayer.AddComponent<Rigidbody>();
            rb = mainPlayer.GetComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        entranceRen.materials = GetPortalMaterials();
        exitRen.materials = GetPortalMaterials();

        prevPosition = mainPlayerTFM.position;
    }

    /// <summary>
    /// Only slot 0 is filled; slot 1 stays null. The tint alpha starts at 0 and SetPortalTint
    /// changes it every frame.
    /// </summary>
    private Material[] GetPortalMaterials()
    {
        Material[] mats = new Material[2];

        mats[0] = new Material(portalProjection);
        mats[0].SetTexture("_RenderToTex", portalCameraGO.camera.targetTexture);
        mats[0].SetColor("_TintColor", new Color(0,0,0,0));

        return mats;
    }

    void OnEnable()
    {
        if (portalCamera != null)
        {
            if(!hallwayPortal)
                portalCamera.cullingMask = ~(1 << LayerMask.NameToLayer("Cull from portal camera"));
            else
                portalCamera.cullingMask = ~(1 << LayerMask.NameToLayer("Cull from portal camera 2"));
        }
    }

    void LateUpdate()
    {
        if (!mainPlayerTFM)
            return;

        playerVelocity = mainPlayerTFM.forward * Input.GetAxis("Vertical") + mainPlayerTFM.right * Input.GetAxis("Horizontal");
        playerVelocity = Vector3.Normalize(playerVelocity);

        // The loop runs twice, so each portal is handled twice per frame and the second pass sees
        // the previous local position that the first left for that portal.
        for (int i = 0; i < 2; i++) // Handle each portal (entrance, exit)
        {
            HandlePortal(entranceRen, true);
            HandlePortal(exitRen, false);
        }

        prevPosition = mainPlayerTFM.position;
    }

    /// <summary>
    /// Reparents the player under the portal for a moment to read its local position, and the
    /// original parent is put back before returning.
    /// </summary>
    void HandlePortal(Renderer theRenderer, bool isEntrance)
    {
        float portalTint = SetPortalTint(theRenderer, isEntrance);
        // A tint of 1 means the portal is fully faded or the player is in another room, so no
        // teleport check or camera update happens.
        if (portalTint == 1.0f)
            return;

        Transform curParent = mainPlayerTFM.parent;

        Vector3 localPosition, localEulerAngles;

        GameObject correctPortal;
        float facingDot = Vector3.Dot(mainPlayerTFM.forward, entranceTFM.forward); // used to check if player has moved to the right or wrong side of the portal
        if (isEntrance)
        {
            mainPlayerTFM.parent = entranceTFM;
            correctPortal = entrance;
        }
        else
        {
            mainPlayerTFM.parent = exit.transform;
            correctPortal = exit;
        }

        localPosition = mainPlayerTFM.localPosition;
        localEulerAngles = mainPlayerTFM.localEulerAngles;
        Debug.DrawRay(correctPortal.transform.position, correctPortal.transform.forward, Color.black);

        facingDot = Vector3.Dot(playerVelocity, correctPortal.transform.forward);
        
        // Previous checks should prevent player from teleporting when near the portal and touching the collider
        if((isEntrance ? prevPlayerLocalPosition : prevPlayerLocalPosition_exit).z >= 0.0f && facingDot < 0.0f)
        {
            StartCoroutine(DoTeleport(localPosition, localEulerAngles,  isEntrance));
        }

        if (isEntrance) prevPlayerLocalPosition = localPosition; else prevPlayerLocalPosition_exit = localPosition;

        mainPlayerTFM.parent = curParent; // make sure to reset player's parent
        SetPortalCameraPosition(isEntrance);
    }

    /// <summary>
    /// Returns a 0..1 fade from distance, also written to the tint alpha. For example, min 0.5 and
    /// max 12 at 6.25 units give about 0.5.
    /// </summary>
    float SetPortalTint(Renderer theRenderer, bool isEntrance)
    {
        float exitDist = 0;
        float entranceDist = 0;

        RaycastHit hit;
        RaycastHit floorHit;

        Vector3 forward = mainPlayerTFM.TransformDirection(Vector3.forward);
        Vector3 down = mainPlayerTFM.TransformDirection(Vector3.down);

        int layerMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("Lights")) | (1 << LayerMask.NameToLayer("Rooms")); // ground, lights

        Physics.Raycast(mainPlayerTFM.position, forward, out hit);
        // The floor ray ignores Ground, Lights and Rooms, so it hits room-marker colliders under
        // the player; it reaches 5 units at most.
        Physics.Raycast(mainPlayerTFM.position, down, out floorHit, 5.0f, ~layerMask);



        if(currentRoomCheck == null)
            currentRoomCheck = new GameObject("currentRoomCheck");

        float normalizedDist;
        if (isEntrance)
        {
            entranceDist = Vector3.Distance(entranceTFM.position, mainPlayerTFM.position);
            normalizedDist = MathHelper.GetRangePercentage(minFadeDistance, maxFadeDistance, entranceDist);

        }

        else
        {
            exitDist = Vector3.Distance(exitTFM.position, mainPlayerTFM.position);
            normalizedDist = MathHelper.GetRangePercentage(minFadeDistance, maxFadeDistance, exitDist);

            //If player has moved to a different room from the room the portal is located, then make portal completely transparent -- valued at 1

            if(floorHit.collider != null)
            {
                // The exit is hidden whenever the floor collider's name differs from
                // currentRoomCheck's, or equals "RoomCheck".
                if(floorHit.collider.name != currentRoomCheck.name || floorHit.collider.name == "RoomCheck")
                {
                    normalizedDist = 1.0f;
                }
        
            }
        }

        // Check to see if player is currently in the same room as the portal.
        // If they are in the room, then set the max fade distance so the effect is more smooth
        if(floorHit.collider != null && hallwayPortal && floorHit.collider.name == currentRoomCheck.name)
        {
            // This changes the public field for good, and later teleports set it to 9 or 30 as
            // well.
            maxFadeDistance = 9.0f;
        }


        Debug.DrawRay(mainPlayerTFM.position, down, Color.blue);


        theRenderer.materials[0].SetColor("_TintColor", new Color(0,0,0, normalizedDist));

        return normalizedDist;
    }

    /// <summary>
    /// Puts the portal camera at the main camera's pose relative to the opposite portal, then
    /// restores the main camera's parent and local pose.
    /// </summary>
    void SetPortalCameraPosition(bool isEntrance)
    {
        Transform curParent = mainCameraTFM.parent;
        Vector3 localPosition = mainCameraTFM.localPosition;
        Quaternion localRotation = mainCameraTFM.localRotation;

        if (!isEntrance)
        {	
			mainCameraTFM.parent = exitTFM;
            portalCameraTFM.parent = entranceTFM;
		}
        else
        {
			mainCameraTFM.parent = entranceTFM;
            portalCameraTFM.parent = exitTFM;
		}

        portalCameraTFM.localPosition = mainCameraTFM.localPosition;
        portalCameraTFM.localRotation = mainCameraTFM.localRotation;

        mainCameraTFM.parent = curParent;
        mainCameraTFM.localPosition = localPosition;
        mainCameraTFM.localRotation = localRotation;
    }

    /// <summary>
    /// Runs at most one frame. teleportTime keeps the time of the last teleport, so the player is
    /// not sent back in the frame it came through.
    /// </summary>
    IEnumerator DoTeleport(Vector3 localPosition, Vector3 localEulerAngles, bool isEntrance)
    {

        Vector3 curPosition = mainPlayerTFM.position;

        bool isInBounds = false;
        Bounds portalBounds;

        if (isEntrance)
            portalBounds = entranceRen.bounds;
        else
            portalBounds = exitRen.bounds;

        // Staircases get a tighter box, so the sampled path from last frame to now must pass
        // closer to the portal.
        if(!isStaircase)
            portalBounds.Expand(new Vector3(5.0f, 5.0f, 5.0f));
        else
            portalBounds.Expand(new Vector3(1.0f, 1.5f, 1.0f));

        Vector3 incPosition;

        // Samples positions at 0.1 steps between this frame's and last frame's positions, so a
        // fast move still counts as near the portal.
        for (float i = 0; i < 1.0f; i += 0.1f)
        {
            incPosition = Vector3.Lerp(curPosition, prevPosition, i);
            if (portalBounds.Contains(incPosition))
            {
                isInBounds = true;
                break;
            }
        }


        // Local z must lie between 0 and 0.3, just in front of the portal plane.
        if (isInBounds && localPosition.z < 0.3 && localPosition.z > 0.0f  && teleportTime < Time.time )
        {
            Rigidbody rb = mainPlayer.GetComponent<Rigidbody>();
            
            // Saving velocity in local coords so we can bring it back after teleporting
            Vector3 currentVelocityLocal = mainPlayerTFM.InverseTransformDirection(rb.velocity);
            float offsetCamera = 0.19f;

            // Velocity is zeroed before the move, and the saved local velocity is put back one
            // physics frame later.
            rb.AddForce(-rb.velocity, ForceMode.VelocityChange);

            // When moving backwards, the offset is four times larger: 0.76 instead of 0.19.
            offsetCamera = Input.GetAxis("Vertical") < 0 ? (4.0f * offsetCamera) : offsetCamera;

            Transform teleportParent;
            if (isEntrance)
            {
                Debug.Log("Teleported: " + exit.name + " : " + Time.time);
                teleportParent = exitTFM; // newParent

				// Set and reset parent
				mainPlayerTFM.parent = teleportParent;
            if(hallwayPortal)
                maxFadeDistance = 9;
				teleportTime = Time.time;
				
				mainPlayerTFM.localPosition = localPosition - new Vector3(0, 0, offsetCamera);

				mainPlayerTFM.localEulerAngles = localEulerAngles;

				mainPlayerTFM.parent = exit.transform; // "unparent" player upon setting new position
				mainPlayerTFM.parent = null;
            }
            else
            {
				teleportTime = Time.time;
				Debug.Log("Teleported: " + entrance.name + " : " + Time.time);

				if(hallwayPortal)
					maxFadeDistance = 30;

				teleportParent = entranceTFM;
					
				mainPlayerTFM.parent = teleportParent;

				mainPlayerTFM.localEulerAngles = localEulerAngles;

				// The entrance is turned 180 degrees while the local position is applied, then
				// turned back, matching the flipped exit child.
				entranceTFM.Rotate(Vector3.up * 180);
				mainPlayerTFM.localPosition = localPosition - new Vector3(0, 0, offsetCamera);

				mainPlayerTFM.parent = null;
				entranceTFM.Rotate(Vector3.up * 180);
            }


            // World gravity is pointed along the player's new down, so it works for tilted exits.
            Physics.gravity = mainPlayerTFM.up * gravity;

            yield return 0; // do 1 frame of normal physics

            rb.AddRelativeForce(currentVelocityLocal, ForceMode.VelocityChange);



            // Destroys the parent object, which ends this component too.
            if (oneShotPortal)
                Destroy(transform.parent.gameObject);
        }
    }

    void OnDrawGizmos()
    {
        if(entranceTFM && exitTFM)
        {
            Gizmos.DrawIcon(entranceTFM.position, "Portal");
            Gizmos.DrawIcon(exitTFM.position, "Portal");
        }
    }
}
