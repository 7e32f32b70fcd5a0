/*
 * Builds small Unity scenes through Host and checks room culling, linking doors to rooms, light
 * switches and the bloom "blinding" they cause, how visible the player is by lamp light, the room
 * editing tools, mesh merging, an object swap that waits for the camera to look away, and the math
 * and texture helpers. The static builders lay out fixed geometry, and the assertions depend on
 * those exact coordinates, so moving anything changes the expected numbers. BuildWardAndHall fills
 * the ward, hall and player fields. xUnit runs each fact on a new instance, so these fields never
 * carry over between tests.
 */
using UnityEngine;
using Xunit;

public class RoomTests : EngineTest
{
    /// <summary>
    /// The components are attached when the object is created. The position is assigned last, so at
    /// is a world position whether or not a parent is given.
    /// </summary>
    internal static GameObject Make(string name, Vector3 at, Transform parent = null, params System.Type[] types)
    {
        GameObject go = new GameObject(name, types);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = at;
        return go;
    }

    internal static GameObject Box(string name, Vector3 at, Vector3 size, int layer = 0, Transform parent = null, bool trigger = false)
    {
        GameObject go = Make(name, at, parent, typeof(BoxCollider));
        go.layer = layer;
        ((BoxCollider)go.collider).size = size;
        go.collider.isTrigger = trigger;
        return go;
    }

    internal static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

    internal static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1E-3f, expected + " != " + actual); }

    /// <summary>A "Room" root with a static 4x4 floor tile on the Ground layer and a switch for its lamp.</summary>
    static Room BuildRoom(string name, Vector3 at)
    {
        Room room = Make(name, at, null, typeof(Room)).GetComponent<Room>();
        room.tag = "Room";
        // The floor's centre is 0.1 below the room and the floor is 0.2 thick, so its top lies
        // exactly at the room's height (y 0 for the ward). It is created first, so it is child 0,
        // which Floor(room) relies on.
        Box(name + " Floor", at - Vector3.up * 0.1f, V(4, 0.2f, 4), 8, room.transform).AddComponent<MeshRenderer>().gameObject.isStatic = true;
        GameObject lamp = Make(name + " Lamp", at + Vector3.up * 2.5f, room.transform, typeof(Light), typeof(MeshRenderer), typeof(SphereCollider));
        lamp.layer = 16;
        // The light range and the trigger sphere radius share the value 5. The attenuation
        // expectations in the visibility test use this range.
        lamp.light.range = ((SphereCollider)lamp.collider).radius = 5f;
        lamp.collider.isTrigger = true;
        LightSwitch sw = Make(name + " Switch", at + Vector3.up, room.transform, typeof(LightSwitch)).GetComponent<LightSwitch>();
        sw.lights = new[] { lamp.light };
        sw.switchOnSound = sw.switchOffSound = new AudioClip[0];
        return room;
    }

    /// <summary>A door facing +x under a room: frame, pivot, static leaf on the Doors layer, handle.</summary>
    static DoorHandle BuildDoor(Transform room, Vector3 at)
    {
        Transform frame = Make("Door", at, room).transform;
        // A 90° turn about y points the frame's local +z along world +x. That is why the first
        // test expects the hall at x 4 as roomPositiveZ for a door at x 2.
        frame.rotation = Quaternion.Euler(0f, 90f, 0f);
        GameObject leaf = Make("Leaf", at + Vector3.up, Make("Pivot", at, frame).transform, typeof(MeshRenderer));
        leaf.layer = 10;
        leaf.isStatic = true;
        // The handle is a child of the leaf, so door.transform.parent is the leaf, whose renderer
        // the first test checks.
        DoorHandle door = Make("Handle", leaf.transform.position, leaf.transform, typeof(DoorHandle)).GetComponent<DoorHandle>();
        door.doorOpeningSounds = door.doorClosingSounds = new AudioClip[0];
        return door;
    }

    /// <summary>The player with its camera (bloom), visibility target, room culler and blinding effect.</summary>
    static GameObject BuildPlayer(Vector3 at)
    {
        GameObject player = Make("Player", at, null, typeof(CharacterController), typeof(NearbyLights), typeof(PlayerVisibility));
        player.tag = "Player";
        player.layer = 12;
        // The camera sits 0.6 above the player's origin and the visibility target 0.5 above it.
        // Camera.main in Bloom() finds this camera through the MainCamera tag.
        Make("Main Camera", at + Vector3.up * 0.6f, player.transform, typeof(Camera), typeof(BloomAndLensFlares)).tag = "MainCamera";
        Box("Visibility Target", at + Vector3.up * 0.5f, Vector3.one * 0.3f, 11, player.transform);
        Make("Room Culler", at, player.transform, typeof(RoomCuller));
        BlindingLight blind = Make("Blinding Effect", at, player.transform, typeof(BlindingLight)).GetComponent<BlindingLight>();
        // The threshold curve falls linearly from 0.6 at 0 to 0 at 8. The first test expects the
        // bloom threshold to drop below 0.6 once the lamp is lit.
        blind.thresholdCurve = AnimationCurve.Linear(0f, 0.6f, 8f, 0f);
        blind.sounds = new AudioClip[0];
        return player;
    }

    /// <summary>
    /// Child 0 is the floor only for rooms made by BuildRoom, because there the floor is created
    /// before the lamp and the switch.
    /// </summary>
    static Renderer Floor(Room room) { return room.transform.GetChild(0).renderer; }
    static BloomAndLensFlares Bloom() { return Camera.main.GetComponent<BloomAndLensFlares>(); }

    Room ward, hall;
    GameObject player;

    /// <summary>The ward (linked to the hall) and the hall beside it, with the player in the ward.</summary>
    void BuildWardAndHall()
    {
        Host.Build(() =>
        {
            ward = BuildRoom("Ward", Vector3.zero);
            hall = BuildRoom("Hall", V(4, 0, 0));
            // The link runs only from the ward to the hall. The hall has no link back, so once the
            // player is in the hall the ward's floor is expected to be hidden.
            ward.cullingLinkedRooms = new[] { hall };
            // The player stands at (0,1,0), inside the ward and 1.5 below the ward lamp at
            // (0,2.5,0).
            player = BuildPlayer(Vector3.up);
        });
    }

    [Fact]
    public void TheCullerShowsThePlayersRoomAndItsLinksAndTheSwitchLightsAndBlinds()
    {
        DoorHandle door = null;
        BuildWardAndHall();
        // The door at x 2 sits on the boundary between the ward (x −2..2) and the hall (x 2..6).
        Host.Build(() => door = BuildDoor(ward.transform, V(2, 0, 0)));
        Host.Step(1);
        Assert.Same(ward, Room.FindCurrentRoom(player.transform.position));
        Assert.Same(hall, door.roomPositiveZ);
        Assert.Contains(door, ward.doorHandles);
        Assert.Contains(door, hall.doorHandles);
        Assert.True(Floor(ward).enabled && Floor(hall).enabled);

        // (5,1,0) lies over the hall's floor. The ward's floor goes dark, but the door leaf stays
        // rendered because the door belongs to the hall as well.
        player.transform.position = V(5, 1, 0);
        Host.Step(1);
        Assert.False(Floor(ward).enabled);
        Assert.True(door.transform.parent.renderer.enabled);
        Assert.True(Floor(hall).enabled);

        LightSwitch sw = hall.lightSwithes[0];
        // SendMessage calls OnPlayerInteract on the switch, the same entry point a player
        // interaction would use.
        sw.SendMessage("OnPlayerInteract");
        Assert.True(sw.isLit && sw.lights[0].enabled);
        Host.Step(1);
        // One step after the lamp lights, the bloom spikes. After 200 more steps it is expected
        // back at 1, to two decimals.
        Assert.True(Bloom().bloomIntensity > 5f && Bloom().bloomThreshhold < 0.6f);
        Host.Step(200);
        Assert.Equal(1f, Bloom().bloomIntensity, 2);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APositionInNoRoomGivesNullAndLeavesAMarkerOverUnroomedGround()
    {
        // This ground has no Room. The lookup must return null and leave a Beacon marker under
        // Indicators.
        Host.Build(() => Box("Yard", V(20, -0.1f, 0), V(4, 0.2f, 4), 8));
        Assert.Null(Room.FindCurrentRoom(V(20, 1, 0)));
        Assert.NotNull(GameObject.Find("/Indicators/Room not found here").GetComponent<Beacon>());
        // At x 50 there is no ground at all, so the lookup returns null without adding a marker,
        // and Indicators keeps one child.
        Assert.Null(Room.FindCurrentRoom(V(50, 1, 0)));
        Assert.Equal(1, GameObject.Find("Indicators").transform.childCount);
    }

    [Fact]
    public void UnlinkedRoomsStayHiddenAndALinkFromTheLastLevelGoesBothWays()
    {
        BuildWardAndHall();
        Room annex = null, cellar = null;
        Host.Build(() => annex = BuildRoom("Annex", V(0, 0, 4)));
        Host.Step(1);
        // The annex at z 4 touches the ward but is not linked to it, so its floor stays hidden.
        Assert.False(Floor(annex).enabled);

        // Naming "Ward" as the room in the previous level is expected to add the link in both
        // directions within one step.
        Host.Build(() => (cellar = BuildRoom("Cellar", V(0, 0, -4))).connectedRoomInPreviousLevel = new[] { "Ward" });
        Host.Step(1);
        Assert.Contains(ward, cellar.cullingLinkedRooms);
        Assert.Contains(cellar, ward.cullingLinkedRooms);
        Assert.True(Floor(cellar).enabled);
        // Removing the cellar link hides only the cellar. The hall link is unaffected.
        ward.RemoveLinkedRoom(cellar);
        Assert.False(Floor(cellar).enabled);
        Assert.True(Floor(hall).enabled);
    }

    [Fact]
    public void LampsShowTheirStateAndALightElsewhereDoesNotBlind()
    {
        BuildWardAndHall();
        Host.Step(1);
        Light lamp = hall.lightSwithes[0].lights[0];
        Color grey = new Color(0.2f, 0.2f, 0.2f, 1f);
        // A lamp that is off shows a grey of 0.2 on its own material.
        Assert.Equal(grey, lamp.renderer.material.color);
        lamp.color = Color.yellow;
        hall.ToggleLights();
        Assert.Equal(Color.yellow, lamp.renderer.material.color);
        Light spawn = null;
        // The spawn lamp stands at the player's own position (0,1,0). The bloom stays at 1, so it
        // does not blind, but it still shows its green colour.
        Host.Build(() => spawn = Make("Spawn Lamp", Vector3.up, null, typeof(Light), typeof(MeshRenderer), typeof(LightSource)).light);
        spawn.color = Color.green;
        Host.Step(2);
        Assert.Equal(1f, Bloom().bloomIntensity);
        Assert.Equal(Color.green, spawn.renderer.material.color);
        hall.ToggleLights();
        Assert.False(lamp.enabled);
        Assert.Equal(grey, lamp.renderer.material.color);
    }

    [Fact]
    public void ThePlayerIsLitByTheNearbyLightsItsTargetCanSee()
    {
        BuildWardAndHall();
        PlayerVisibility seen = player.GetComponent<PlayerVisibility>();
        Host.Step(2);
        Assert.Equal(2, player.GetComponent<NearbyLights>().AllLights.Count);
        // Distances are measured from the player at (0,1,0). The ward lamp at (0,2.5,0) is 1.5
        // away. The hall lamp at (4,2.5,0) is √(16+2.25) = √18.25 ≈ 4.27 away. Both are under the
        // range of 5, and the two attenuations add up.
        Assert.Equal(LightUtils.ComputeLightAttenuation(1.5f, 5f) + LightUtils.ComputeLightAttenuation(Mathf.Sqrt(18.25f), 5f), seen.visibilityFactor, 4);
        GameObject ceiling = null;
        // The ceiling at y 2.2 lies between the target at 1.5 and both lamps at 2.5, so both are
        // blocked and visibility drops to 0.
        Host.Build(() => ceiling = Box("Ceiling", V(0, 2.2f, 0), V(12, 0.1f, 12), 9));
        Host.Step(1);
        Assert.Equal(0f, seen.visibilityFactor);

        Object.DestroyImmediate(ceiling);
        // From (0,1,−6) the ward lamp is √38.25 ≈ 6.18 away and the hall lamp √54.25 ≈ 7.37 away.
        // Both are beyond 5, so no light is near.
        player.transform.position = V(0, 1, -6);
        Host.Step(2);
        Assert.Empty(player.GetComponent<NearbyLights>().AllLights);
        Assert.Equal(0f, seen.visibilityFactor);
        // Attenuation is 1 at zero distance and exactly 0 past the range.
        Assert.Equal(1f, LightUtils.ComputeLightAttenuation(0f, 5f), 4);
        Assert.Equal(0f, LightUtils.ComputeLightAttenuation(9f, 5f));
    }

    [Fact]
    public void RoomToolsFitTheColliderCentreOnTilesAndPaintTheTiles()
    {
        Room room = null;
        Material carpet = new Material();
        Material[] papers = { new Material(), new Material() };
        LevelTile[] tiles = new LevelTile[2];
        Host.Build(() =>
        {
            room = Make("Office", Vector3.zero, null, typeof(Room), typeof(BoxCollider)).GetComponent<Room>();
            room.tag = "Room";
            room.floorMaterial = carpet;
            room.floorSoundType = GlobalAIHearingParams.FloorType.carpet;
            room.wallpaperIndex = 1;
            for (int i = 0; i < 2; i++)
            {
                // Tile 0 is at (1.2,0,0.4) and tile 1 at (3.0,0,2.0). Each has a floor 2 wide.
                Vector3 at = V(1.2f + 1.8f * i, 0, 0.4f + 1.6f * i);
                tiles[i] = Make("Tile", at, room.transform, typeof(LevelTile)).GetComponent<LevelTile>();
                Box("Floor", at, V(2, 0.2f, 2), 0, tiles[i].transform).AddComponent<FloorSoundProperties>().gameObject.AddComponent<MeshRenderer>();
                tiles[i].tileInstance = Make("Instance", at, tiles[i].transform);
                Make("East_Wall", at, tiles[i].tileInstance.transform, typeof(MeshRenderer));
                tiles[i].wallMaterials = papers;
            }
        });
        // The floors span x 0.2..4.0, y −0.1..0.1 and z −0.6..3.0. That gives a centre of
        // (2.1,0,1.2) and a size of (3.8,0.2,3.6) for the trigger box.
        room.FitRoomCollider();
        BoxCollider box = room.GetComponent<BoxCollider>();
        Assert.True(box.isTrigger);
        Near(V(2.1f, 0, 1.2f), box.center);
        Near(V(3.8f, 0.2f, 3.6f), box.size);
        // The room is expected to move to (2,0,1) while tile 0 keeps its world position
        // (1.2,0,0.4), so the children are shifted back to compensate.
        room.CenterOnTiles();
        Near(V(2, 0, 1), room.transform.position);
        Near(V(1.2f, 0, 0.4f), tiles[0].transform.position);

        // Refreshing tile 0 paints its floor with the room's carpet and its East_Wall with
        // papers[1], picked by wallpaperIndex 1. Tile 1's sound type stays wood until the next
        // call.
        tiles[0].RefreshMaterials();
        FloorSoundProperties[] floors = room.GetComponentsInChildren<FloorSoundProperties>();
        Assert.Same(carpet, floors[0].renderer.sharedMaterial);
        Assert.Same(papers[1], tiles[0].tileInstance.transform.GetChild(0).renderer.sharedMaterial);
        Assert.Equal(GlobalAIHearingParams.FloorType.wood, floors[1].floorType);
        // The room-wide apply sets the carpet type and material on every tile, tile 1 included.
        room.ApplyFloorMaterialPropertiesToTiles();
        Assert.Equal(GlobalAIHearingParams.FloorType.carpet, floors[1].floorType);
        Assert.Same(carpet, floors[1].renderer.material);
    }

    [Fact]
    public void MeshCombinerMergesTheChildMeshesIntoOneStaticMesh()
    {
        GameObject shelf = null;
        Material wood = new Material();
        Host.Build(() =>
        {
            shelf = Make("Shelf", Vector3.zero);
            // Each board is a single triangle, one at (1,0,0) and one at (0,2,0).
            foreach (Vector3 at in new[] { Vector3.right, Vector3.up * 2f })
                Make("Board", at, shelf.transform, typeof(MeshRenderer), typeof(MeshFilter)).GetComponent<MeshFilter>().sharedMesh =
                    new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            MeshCombiner combiner = shelf.AddComponent<MeshCombiner>();
            combiner.meshName = "Shelf Mesh";
            combiner.material = wood;
        });
        // The combiner has already run during Build and created a child named after meshName.
        GameObject merged = shelf.transform.Find("Shelf Mesh").gameObject;
        Mesh mesh = merged.GetComponent<MeshFilter>().mesh;
        // The second board's indices are offset by 3. Its (0,1,0) corner moved by (0,2,0) becomes
        // vertex 5 at (0,3,0), so the vertices are in shelf space.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        Near(V(0, 3, 0), mesh.vertices[5]);
        Assert.True(merged.isStatic);
        Assert.Same(wood, merged.renderer.sharedMaterial);
        // After one step the original boards are gone, leaving only the merged filter and
        // renderer.
        Host.Step(1);
        Assert.Single(shelf.GetComponentsInChildren<MeshFilter>());
        Assert.Single(shelf.GetComponentsInChildren<MeshRenderer>());
    }

    [Fact]
    public void ChangeObjectSwapsTheObjectOnceTheCameraLooksAway()
    {
        GameObject doll = null, broken = new GameObject("Broken Doll");
        // The prefab is registered by name, and its instance is later found as "Broken
        // Doll(Clone)".
        Host.RegisterResource("Broken Doll", broken);
        BuildWardAndHall();
        Host.Build(() =>
        {
            doll = Make("Doll", V(0, 1, 3), null, typeof(MeshRenderer));
            // The swap zone is a 3-unit trigger at (0,1,0) that contains the player.
            ChangeObject swap = Box("Swap Zone", Vector3.up, Vector3.one * 3f, 0, null, true).AddComponent<ChangeObject>();
            swap.objChanged = doll;
            swap.prefab = broken;
        });
        Host.Step(3);
        // Facing +z, the camera sees the doll at z 3, so it survives. Unity's bool conversion
        // turns false once an object is destroyed.
        Assert.True(doll);
        // A 180° turn looks away, so the doll is swapped for the clone at its position.
        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.Step(3);
        Assert.False(doll);
        Assert.Equal(V(0, 1, 3), GameObject.Find("Broken Doll(Clone)").transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HelpersWorkOutRangesHexColoursAndOnePixelImages()
    {
        // (2.5−0)/(10−0) = 0.25. The smooth version gives 0.5 at the midpoint 5.
        Assert.Equal(0.25f, MathHelper.GetRangePercentage(0f, 10f, 2.5f), 4);
        Assert.Equal(0.5f, MathHelper.GetSmoothRangePercentage(0f, 10f, 5f), 4);
        // Each pair of hex digits is one channel over 255: 34 gives 52 and A1 gives 161, with
        // alpha 1.
        Assert.Equal(new Color(52f / 255f, 52f / 255f, 161f / 255f, 1f), MathHelper.ReadHexColor("3434A1"));
        Texture2D copy = new Texture2D(1, 1);
        Texture2DHelper.CopyImageToImage(Texture2DHelper.GetBlackImage(), copy);
        Assert.Equal(Color.black, copy.GetPixel(0, 0));
    }
}
