/*
 * Keeps one room's lights, its part of the culling graph and its editor helpers together. Start
 * gathers light switches, binds them to this room and applies isLit, then finds the player. If an
 * active Room Culler object exists, Start also collects the static renderers and hides them until
 * some room marks this one visible. Rooms link through cullingLinkedRooms, including rooms named
 * from a previous level, and visibleFrom counts which culling rooms currently show this one.
 * FindCurrentRoom locates the room under a position by tracing down to the ground, and linking and
 * light toggling use it to check where the player stands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Room : MonoBehaviour
{
    public bool isLit;
    /// <summary>
    /// Value of isLit at the end of the last frame; Update compares the two so that a change made
    /// from outside is applied once.
    /// </summary>
    private bool wasLit;

    public Material floorMaterial;
    
    // Setup
    public List<DoorHandle> doorHandles = new List<DoorHandle>();
    
    public List<LightSwitch> lightSwithes = new List<LightSwitch>();
    
    public GlobalAIHearingParams.FloorType floorSoundType;

    /// <summary>
    /// Shared by all rooms; when true, OnDrawGizmos draws a cube for each room and lines to its
    /// linked rooms.
    /// </summary>
    public static bool showingCullingGraph = false;

    public int wallpaperIndex = -1;
    
    #region Room culling
    /// <summary>
    /// Rooms whose renderers follow this room: when this room is culled visible or hidden, each of
    /// them is marked as seen from this room.
    /// </summary>
    public Room[] cullingLinkedRooms = new Room[0];
    
    private Renderer[] staticRenderers = new Renderer[0];
    /// <summary>
    /// Starts true so that the first SetRendererVisibility(false) in Start disables the renderers
    /// instead of returning early.
    /// </summary>
    private bool isVisibile = true;

    /// <summary>
    /// Rooms that currently mark this one visible. The renderers stay on while at least one
    /// remains: if A and B both show it, hiding from A leaves a count of 1.
    /// </summary>
    private HashSet<Room> visibleFrom = new HashSet<Room>();

    /// <summary>
    /// Names of room objects found at Start and linked in both directions; a name that is not found
    /// only logs a warning.
    /// </summary>
    public string[] connectedRoomInPreviousLevel = new string[0];
    
    private Transform playerTFM;
    
    public void AddLinkedRoom(Room r)
    {
        // Before Start has found a Player-tagged object, this call does nothing. If the player
        // already stands in this room, the new room is made visible at once.
        if (playerTFM)
        {
            var linkedRooms = new List<Room>(cullingLinkedRooms);
            linkedRooms.Add(r);
            cullingLinkedRooms = linkedRooms.ToArray();

            Room currentRoom = Room.FindCurrentRoom(playerTFM.position);
            
            if (currentRoom == this)
            {
                r.SetVisiblityFrom(true, this);
            }
        }
    }
    
    public void RemoveLinkedRoom(Room r)
    {
        var linkedRooms = new List<Room>(cullingLinkedRooms);
        linkedRooms.Remove(r);
        cullingLinkedRooms = linkedRooms.ToArray();

        // Mirrors AddLinkedRoom: if the player is in this room, the removed room stops counting
        // this room as a viewer.
        Room currentRoom = Room.FindCurrentRoom(playerTFM.position);
            
        if (currentRoom == this)
        {
            r.SetVisiblityFrom(false, this);
        }
    }

    private void Start()
    {
        FindLightSwitches();
        AssociateLightsToRoom();
        UpdateLights();

        // This must come before the previous-level links below, because AddLinkedRoom needs
        // playerTFM.
        var player = GameObject.FindWithTag("Player");

        if (player)
        {
           playerTFM = player.transform; 
        }

        var roomCuller = GameObject.Find("Room Culler");
        
        if (roomCuller && roomCuller.active)
        {
            // Only static renderers are culled; without an active Room Culler this array stays
            // empty, and visibility changes leave rendering alone.
            staticRenderers = GetComponentsInChildren<Renderer>().Where(r => r.gameObject.isStatic).ToArray();

            SetRendererVisibility(false);
        }

        if (connectedRoomInPreviousLevel.Length > 0)
        {
            foreach (var roomName in connectedRoomInPreviousLevel) 
            {
                var roomObject = GameObject.Find(roomName);
                
                if (roomObject && roomObject.GetComponent<Room>())
                {
                    var connectedRoom = roomObject.GetComponent<Room>();

                    AddLinkedRoom(connectedRoom);
                    
                    // Each link is added on both sides so that either room can reveal the other.
                    connectedRoom.AddLinkedRoom(this);
                }
                else
                {
                    Debug.LogWarning("Room: Connected rooms in previous level does not exist!", this);
                }
            }
        }      
    }
    
    private void SetVisiblityFrom(bool visible, Room culler)
    {
        if (visible)
        {
            visibleFrom.Add(culler);
        }
        else
        {
            visibleFrom.Remove(culler);
        }

        SetRendererVisibility(visibleFrom.Count > 0);
    }

    public void SetCullingVisibility(bool visible, Room culler)
    {
        SetVisiblityFrom(visible, culler);

        // The culler is recorded on this room, then every non-null linked room is marked as seen
        // from this room.
        foreach (var r in cullingLinkedRooms)
        {
            if (r)
            {
                r.SetVisiblityFrom(visible, this);
            }
        }
    }
    
    private void SetRendererVisibility(bool visible)
    {
        // Returns early when nothing changes, which avoids walking the renderers on every link
        // update.
        if (isVisibile == visible) {
            return;
        }
        
        isVisibile = visible;
        
        foreach (var r in staticRenderers)
        {
            if (!r)
            {
                continue;
            }
            
            // Renderers on the Doors layer are never toggled.
            if (r.gameObject.layer == LayerMask.NameToLayer("Doors"))
            {
                continue;
            }
                
            r.renderer.enabled = isVisibile;
        }
    }
    #endregion

    public void FitRoomCollider ()
    {
        var boxCollider = GetComponent<BoxCollider>();

        if (boxCollider)
        {
            // The old box is removed first because GetComponentsInChildren also returns colliders
            // on this object, so the old box would otherwise be folded into the new bounds.
            DestroyImmediate(boxCollider);
        }
        
        var colliders = GetComponentsInChildren<Collider>();

        if (colliders.Length == 0)
        {
            Debug.LogWarning("No colliders in room", this);
            return;
        }

        Debug.Log("Fitting BoxCollider for room: " + name, this);
        // Starting from the first collider's bounds and encapsulating the rest gives the
        // world-space box around all of them.
        var bounds = colliders [0].bounds;
        
        for (var i = 1; i < colliders.Length; i++)
        {
            bounds.Encapsulate(colliders [i].bounds);
        }

        boxCollider = gameObject.AddComponent<BoxCollider>();

        // The center is converted to local space, while the size is used as measured in world
        // units.
        boxCollider.center = transform.InverseTransformPoint(bounds.center);
        boxCollider.size = bounds.size;

        // As a trigger, the fitted box marks the room's volume without blocking movement.
        boxCollider.isTrigger = true;
    }

    private void Update()
    {
        if (wasLit != isLit) {
            UpdateLights ();
        }

        wasLit = isLit;
    }

    public void FindLightSwitches()
    {
        // Merges the hand-assigned switches with those found under this room and drops nulls and
        // duplicates.
        lightSwithes = new List<LightSwitch> (
                   lightSwithes
                   .Union(GetComponentsInChildren<LightSwitch>())
                   .Where(x => x != null)
                   .Distinct());
    }

    public void ApplyFloorMaterialPropertiesToTiles() {
        var tiles = transform.GetComponentsInChildren<FloorSoundProperties>();
        foreach (var tile in tiles) {
            tile.floorType = floorSoundType;
            tile.renderer.material = floorMaterial;
        }
    }

    private Vector3 SnapPosition(Vector3 center)
    {
        // Rounds x and z to whole units and sets y to 0, so (2.4, 1.7, 3.6) becomes (2, 0, 4).
        return new Vector3(
            Mathf.Round(center.x),
            0f,
            Mathf.Round(center.z));
    }

    public void CenterOnTiles ()
    {
        var tiles = GetComponentsInChildren<LevelTile>();

        // Needs at least one LevelTile child, because the first is read before the loop.
        var center = tiles[0].transform.position;

        for (var i = 1; i < tiles.Length; i++)
        {
            center += tiles[i].transform.position;
        }

        center /= tiles.Length;
        center = SnapPosition(center);
        var children = new Transform[transform.childCount];

        for (var i = 0 ; i < transform.childCount ; ++i)
        {
            children[i] = transform.GetChild(i);
        }

        // Detaching before the move and reattaching after shifts only the room's origin, while
        // every child keeps its world position.
        transform.DetachChildren();
        transform.position = center;
        
        for (var i = 0 ; i < children.Length ; ++i)
        {
            children[i].parent = transform;
        }
    }

    public void ToggleLights ()
    {
        isLit = !isLit;
        UpdateLights ();

        // The blinding effect is triggered only when the lights come on while the player is inside
        // this room.
        if (isLit)
        {
            if (playerTFM)
            {
                Room currentRoom = Room.FindCurrentRoom(playerTFM.position);

                if (currentRoom == this)
                {
                    var blindController = FindObjectOfType(typeof(BlindingLight)) as BlindingLight;
                    
                    if (blindController)
                    {
                        blindController.BlindThePlayer();
                    }
                }
            }
        }
    }

    private void UpdateLights ()
    {
        // Each light is collected once across all switches, so a light shared by two switches is
        // set only once.
        var lightUnion = lightSwithes
            .Where(x => x.lights != null && x.lights.Length > 0)
            .SelectMany(x => x.lights.AsEnumerable()).Distinct();

        foreach (var light in lightUnion)
        {
            if (light)
            {
                light.enabled = isLit;

                if (light.renderer) {
                    // A lit light's renderer takes the light's color, and an unlit one turns dark
                    // grey (0.2, 0.2, 0.2).
                    if (isLit) {
                        light.renderer.material.color = light.color;
                    }
                    else {
                        light.renderer.material.color = new Color (0.2f, 0.2f, 0.2f, 1.0f);
                    }
                }
            }
        }
    }

    private void AssociateLightsToRoom ()
    {
        foreach (var lightSwitch in lightSwithes)
        {
            if (!lightSwitch)
            {
                Debug.LogError ("We have a non-existent light switch", this);
            }

            lightSwitch.room = this;
        }
    }

    public bool IsLit ()
    {
        return isLit;
    }

    public void AddDoor (DoorHandle door)
    {
        doorHandles.Add (door);
    }

    public Patrol CreateAndAssignPatrolFromHidingPlaces ()
    {
        Patrol patrol = null;

        var hidingPlaces = GetComponentsInChildren<HidingPlace>();

        // With no hiding places, the method creates nothing and returns null.
        if (hidingPlaces.Length == 0) {
            return patrol;
        }
        
        var hppGameObject = new GameObject (name + " HPP");
        var patrolSet     = GameObject.Find ("Patrols");
        
        if (patrolSet) {
            hppGameObject.transform.parent = patrolSet.transform;
        }

        patrol = hppGameObject.AddComponent<Patrol>();
        patrol.PatrolType = Patrol._patrolType.room;

        Target pt = null;
        var player = GameObject.FindWithTag("Player");
        // While the player is hiding, the hide target is kept so that the matching search point
        // can be flagged below.
        if (PlayerState.Instance.currentState == PlayerState.State.hiding && player) {
            var hideController = player.GetComponent<Hide>();
            pt = hideController.Tscript;
        }

        int pointCounter = 0;

        // Only hiding places with target points become patrol points, and the counter rises only
        // for them, so the names run without gaps, for example Hall HPP.P1, then Hall HPP.P2.
        foreach (var hp in hidingPlaces) {
            if (hp.targetPoints.Length > 0) {
                pointCounter++;
                var pointObject = new GameObject (hppGameObject.name + ".P" + pointCounter);
                pointObject.transform.parent   = hppGameObject.transform;
                pointObject.transform.position = hp.wardenGoTo.transform.position;

                var pp = pointObject.AddComponent<PatrolPoint>();
                pp.mandatory = true;
                
                var psp = pointObject.AddComponent<PerformStandardSearch>();
                psp.hidingPlace = hp;

                if (pt) {
                    // The search is marked as finding the player when the player's target is among
                    // this hiding place's targets, and the player's HideController is then pointed
                    // at it.
                    psp.playerIsHere = hp.targetPoints.Contains(pt.transform);

                    if (psp.playerIsHere) {
                        player.GetComponent<HideController>().searchPoint = psp;
                    }
                }

                pp.actions.Add(psp);
                patrol.points.Add(pp);

                var newPosition = pp.transform.position;
                // Every point is placed at height 0.2, whatever the height of wardenGoTo.
                newPosition.y = 0.2f;
                pp.transform.position = newPosition;
            }
        }
        
        patrol.CenterParent();

        return patrol;
    }

    public static Room FindCurrentRoom(Vector3 position)
    {
        // Returns null when TileHelper finds no Room-tagged ancestor above the ground hit.
        var t = TileHelper.TraceUp("Room", position); 
        
        if (t) {
            return t.GetComponent<Room>();
        }
        
        return null;
    }

    private void OnDrawGizmos() {
        if (showingCullingGraph) {
            var pos = transform.position;
            // All cubes and lines are drawn at a height of 6.
            pos.y = 6f;
            Gizmos.DrawCube(pos, Vector3.one * 1.5f);

            foreach (var w in cullingLinkedRooms) {
                if (w) {
                    var pos2 = w.transform.position;
                    pos2.y = 6f;
                    Debug.DrawLine(pos, pos2, Color.green);
                }
            }
        }
    }
}
