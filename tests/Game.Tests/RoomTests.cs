using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests : EngineTest
{
    const int Ground = 8, Obstacles = 9, Doors = 10, Target = 11, PlayerLayer = 12, Lights = 16;

    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, int layer, Transform parent = null)
    {
        GameObject go = Make(name, position, parent);
        go.layer = layer;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>A "Room" root with a static 4x4 floor tile on the Ground layer and one switch for one lamp.</summary>
    static Room BuildRoom(string name, Vector3 centre)
    {
        GameObject root = Make(name, centre);
        root.tag = "Room";
        Room room = root.AddComponent<Room>();
        GameObject floor = Box(name + " Floor", centre - Vector3.up * 0.1f, new Vector3(4f, 0.2f, 4f), Ground, root.transform);
        floor.AddComponent<MeshRenderer>();
        floor.isStatic = true;
        GameObject lamp = Make(name + " Lamp", centre + Vector3.up * 2.5f, root.transform);
        lamp.layer = Lights;
        lamp.AddComponent<Light>().range = 5f;
        lamp.AddComponent<MeshRenderer>();
        SphereCollider glow = lamp.AddComponent<SphereCollider>();
        glow.radius = 5f;
        glow.isTrigger = true;
        LightSwitch sw = Make(name + " Switch", centre + new Vector3(1.8f, 1.2f, 0f), root.transform).AddComponent<LightSwitch>();
        sw.lights = new[] { lamp.light };
        sw.switchOnSound = new AudioClip[0];
        sw.switchOffSound = new AudioClip[0];
        return room;
    }

    /// <summary>A door frame facing +x at a room's edge: frame, pivot, static leaf on the Doors layer, handle.</summary>
    static DoorHandle BuildDoor(Transform room, Vector3 position)
    {
        GameObject frame = Make("Door", position, room);
        frame.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        GameObject pivot = Make("Pivot", position, frame.transform);
        GameObject leaf = Make("Leaf", position + Vector3.up, pivot.transform);
        leaf.layer = Doors;
        leaf.isStatic = true;
        leaf.AddComponent<MeshRenderer>();
        DoorHandle door = Make("Handle", position + Vector3.up, leaf.transform).AddComponent<DoorHandle>();
        door.doorOpeningSounds = new AudioClip[0];
        door.doorClosingSounds = new AudioClip[0];
        return door;
    }

    /// <summary>The player, its camera with bloom, its visibility target, and the room culler it carries.</summary>
    static GameObject BuildPlayer(Vector3 position)
    {
        GameObject player = Make("Player", position);
        player.tag = "Player";
        player.layer = PlayerLayer;
        player.AddComponent<CharacterController>();
        player.AddComponent<NearbyLights>();
        player.AddComponent<PlayerVisibility>();
        GameObject cam = Make("Main Camera", position + Vector3.up * 0.6f, player.transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<BloomAndLensFlares>();
        Box("Visibility Target", position + Vector3.up * 0.5f, Vector3.one * 0.3f, Target, player.transform);
        Make("Room Culler", position, player.transform).AddComponent<RoomCuller>();
        BlindingLight blind = Make("Blinding Effect Controller", position, player.transform).AddComponent<BlindingLight>();
        blind.thresholdCurve = AnimationCurve.Linear(0f, 0.6f, 8f, 0f);
        blind.sounds = new AudioClip[0];
        return player;
    }

    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1E-4f, expected + " != " + actual); }

    static Renderer Floor(Room room) { return room.transform.GetChild(0).renderer; }

    Room ward, hall;
    GameObject player;

    void BuildWardAndHall(Vector3 playerAt)
    {
        Host.Build(() =>
        {
            ward = BuildRoom("Ward", Vector3.zero);
            hall = BuildRoom("Hall", new Vector3(4f, 0f, 0f));
            ward.cullingLinkedRooms = new[] { hall };
            player = BuildPlayer(playerAt);
        });
    }

    [Fact]
    public void TheCullerShowsThePlayersRoomAndItsLinksAndTheSwitchLightsAndBlinds()
    {
        DoorHandle door = null;
        BuildWardAndHall(new Vector3(0f, 1f, 0f));
        Host.Build(() => door = BuildDoor(ward.transform, new Vector3(2f, 0f, 0f)));
        Host.Step(1);
        Assert.Same(ward, Room.FindCurrentRoom(player.transform.position));
        Assert.Same(ward, door.roomNegativeZ);
        Assert.Same(hall, door.roomPositiveZ);
        Assert.Contains(door, ward.doorHandles);
        Assert.Contains(door, hall.doorHandles);
        Assert.True(Floor(ward).enabled && Floor(hall).enabled);

        player.transform.position = new Vector3(5f, 1f, 0f);
        Host.Step(1);
        Assert.Same(hall, Room.FindCurrentRoom(player.transform.position));
        Assert.False(Floor(ward).enabled);
        Assert.True(door.transform.parent.renderer.enabled);
        Assert.True(Floor(hall).enabled);

        LightSwitch sw = hall.lightSwithes.Single();
        Assert.Same(hall, sw.room);
        Assert.False(sw.lights[0].enabled);
        sw.SendMessage("OnPlayerInteract");
        Assert.True(sw.isLit);
        Assert.True(sw.lights[0].enabled);
        Host.Step(1);
        BloomAndLensFlares bloom = Camera.main.GetComponent<BloomAndLensFlares>();
        Assert.True(bloom.bloomIntensity > 5f);
        Assert.True(bloom.bloomThreshhold < 0.6f);
        Host.Step(200);
        Assert.Equal(1f, bloom.bloomIntensity, 2);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APositionInNoRoomGivesNullAndLeavesAMarkerOverUnroomedGround()
    {
        Host.Build(() => Box("Yard", new Vector3(20f, -0.1f, 0f), new Vector3(4f, 0.2f, 4f), Ground));
        Assert.Null(Room.FindCurrentRoom(new Vector3(20f, 1f, 0f)));
        Assert.NotNull(GameObject.Find("/Indicators/Room not found here").GetComponent<Beacon>());
        Assert.Null(Room.FindCurrentRoom(new Vector3(50f, 1f, 0f)));
        Assert.Equal(1, GameObject.Find("Indicators").transform.childCount);
    }

    [Fact]
    public void RoomsHideUntilACullerCountsThemAndLinksFromTheLastLevelGoBothWays()
    {
        BuildWardAndHall(new Vector3(0f, 1f, 0f));
        Room annex = null;
        Host.Build(() => annex = BuildRoom("Annex", new Vector3(0f, 0f, 4f)));
        Host.Step(1);
        Assert.False(Floor(annex).enabled);

        Room cellar = null;
        Host.Build(() =>
        {
            cellar = BuildRoom("Cellar", new Vector3(0f, 0f, -4f));
            cellar.connectedRoomInPreviousLevel = new[] { "Ward" };
        });
        Host.Step(1);
        Assert.Contains(ward, cellar.cullingLinkedRooms);
        Assert.Contains(cellar, ward.cullingLinkedRooms);
        Assert.True(Floor(cellar).enabled);

        ward.RemoveLinkedRoom(cellar);
        Assert.False(Floor(cellar).enabled);
        Assert.True(Floor(hall).enabled);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SwitchingOffGreysTheLampAndALightElsewhereDoesNotBlind()
    {
        BuildWardAndHall(new Vector3(0f, 1f, 0f));
        Host.Step(1);
        LightSwitch sw = hall.lightSwithes[0];
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 1f), sw.lights[0].renderer.material.color);
        sw.lights[0].color = Color.yellow;
        sw.OnPlayerInteract();
        Assert.Equal(Color.yellow, sw.lights[0].renderer.material.color);
        LightSource spawn = null;
        Host.Build(() => spawn = Part("Spawn Lamp", Vector3.up, null, typeof(Light), typeof(MeshRenderer), typeof(LightSource)).GetComponent<LightSource>());
        spawn.light.color = Color.green;
        Host.Step(2);
        Assert.Equal(1f, Camera.main.GetComponent<BloomAndLensFlares>().bloomIntensity);
        Assert.Equal(Color.green, spawn.renderer.material.color);

        sw.OnPlayerInteract();
        Assert.False(hall.IsLit());
        Assert.False(sw.lights[0].enabled);
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 1f), sw.lights[0].renderer.material.color);
    }

    [Fact]
    public void ThePlayerIsLitByNearbyLightsItsTargetCanSee()
    {
        BuildWardAndHall(new Vector3(0f, 1f, 0f));
        PlayerVisibility seen = player.GetComponent<PlayerVisibility>();
        Host.Step(2);
        Assert.Equal(2, player.GetComponent<NearbyLights>().AllLights.Count);
        float lit = LightUtils.ComputeLightAttenuation(1.5f, 5f) + LightUtils.ComputeLightAttenuation(Mathf.Sqrt(18.25f), 5f);
        Assert.Equal(lit, seen.visibilityFactor, 4);

        GameObject shelf = null;
        Host.Build(() => shelf = Box("Ceiling", new Vector3(0f, 2.2f, 0f), new Vector3(12f, 0.1f, 12f), Obstacles));
        Host.Step(1);
        Assert.Equal(0f, seen.visibilityFactor);

        Object.DestroyImmediate(shelf);
        player.transform.position = new Vector3(0f, 1f, -6f);
        Host.Step(2);
        Assert.Empty(player.GetComponent<NearbyLights>().AllLights);
        Assert.Equal(0f, seen.visibilityFactor);
    }

    [Fact]
    public void LightFallsOffFromOneAtTheLampToNoneAtItsRange()
    {
        Assert.Equal(1f, LightUtils.ComputeLightAttenuation(0f, 5f), 4);
        Assert.Equal(0f, LightUtils.ComputeLightAttenuation(5f, 5f), 4);
        Assert.Equal(0f, LightUtils.ComputeLightAttenuation(9f, 5f));
        Assert.False(LightUtils.CastVisibilityRay(null, Vector3.zero, Vector3.up * 6f, 5f));
    }

    static GameObject Part(string name, Vector3 position, Transform parent, params System.Type[] types)
    {
        GameObject go = Make(name, position, parent);
        foreach (System.Type t in types) go.AddComponent(t);
        return go;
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
            room = Part("Office", Vector3.zero, null, typeof(Room), typeof(BoxCollider)).GetComponent<Room>();
            room.tag = "Room";
            room.floorMaterial = carpet;
            room.floorSoundType = GlobalAIHearingParams.FloorType.carpet;
            room.wallpaperIndex = 1;
            foreach (int i in new[] { 0, 1 })
            {
                tiles[i] = Part("Tile" + i, new Vector3(1.2f + 1.8f * i, 0f, 0.4f + 1.6f * i), room.transform, typeof(LevelTile)).GetComponent<LevelTile>();
                Part("Floor", tiles[i].transform.position, tiles[i].transform, typeof(FloorSoundProperties), typeof(MeshRenderer))
                    .AddComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 2f);
                tiles[i].tileInstance = Part("Instance", tiles[i].transform.position, tiles[i].transform);
                Part("East_Wall", tiles[i].transform.position, tiles[i].tileInstance.transform, typeof(MeshRenderer));
                tiles[i].wallMaterials = papers;
            }
        });
        room.FitRoomCollider();
        BoxCollider box = room.GetComponent<BoxCollider>();
        Assert.True(box.isTrigger);
        Near(new Vector3(2.1f, 0f, 1.2f), box.center);
        Near(new Vector3(3.8f, 0.2f, 3.6f), box.size);

        room.CenterOnTiles();
        Near(new Vector3(2f, 0f, 1f), room.transform.position);
        Near(new Vector3(1.2f, 0f, 0.4f), tiles[0].transform.position);
        Assert.Same(room.transform, tiles[0].transform.parent);

        tiles[0].RefreshMaterials();
        FloorSoundProperties[] floors = room.GetComponentsInChildren<FloorSoundProperties>();
        Assert.Same(carpet, floors[0].renderer.sharedMaterial);
        Assert.Same(papers[1], tiles[0].tileInstance.transform.GetChild(0).renderer.sharedMaterial);
        Assert.Equal(GlobalAIHearingParams.FloorType.wood, floors[1].floorType);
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
            foreach (Vector3 at in new[] { Vector3.right, Vector3.up * 2f })
                Part("Board", at, shelf.transform, typeof(MeshRenderer)).AddComponent<MeshFilter>().sharedMesh =
                    new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            MeshCombiner combiner = shelf.AddComponent<MeshCombiner>();
            combiner.meshName = "Shelf Mesh";
            combiner.material = wood;
        });
        GameObject merged = shelf.transform.Find("Shelf Mesh").gameObject;
        Mesh mesh = merged.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        Near(new Vector3(2f, 0f, 0f), mesh.vertices[1]);
        Near(new Vector3(0f, 3f, 0f), mesh.vertices[5]);
        Assert.True(merged.activeSelf && merged.isStatic);
        Assert.Same(wood, merged.renderer.sharedMaterial);
        Host.Step(1);
        Assert.Single(shelf.GetComponentsInChildren<MeshFilter>());
        Assert.Single(shelf.GetComponentsInChildren<MeshRenderer>());
    }

    [Fact]
    public void ChangeObjectSwapsTheObjectOnceTheCameraLooksAway()
    {
        GameObject doll = null;
        GameObject broken = new GameObject("Broken Doll");
        Host.RegisterResource("Broken Doll", broken);
        BuildWardAndHall(new Vector3(0f, 1f, 0f));
        Host.Build(() =>
        {
            doll = Part("Doll", new Vector3(0f, 1f, 3f), null, typeof(MeshRenderer));
            ChangeObject swap = Box("Swap Zone", new Vector3(0f, 1f, 0f), Vector3.one * 3f, 0).AddComponent<ChangeObject>();
            swap.GetComponent<BoxCollider>().isTrigger = true;
            swap.objChanged = doll;
            swap.prefab = broken;
        });
        Host.Step(3);
        Assert.True(doll);
        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.Step(3);
        Assert.False(doll);
        Assert.Equal(new Vector3(0f, 1f, 3f), GameObject.Find("Broken Doll(Clone)").transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HelpersWorkOutRangesHexColoursAndOnePixelImages()
    {
        Assert.Equal(0.25f, MathHelper.GetRangePercentage(0f, 10f, 2.5f), 4);
        Assert.Equal(1f, MathHelper.GetRangePercentage(0f, 10f, 11f));
        Assert.Equal(0f, MathHelper.GetSmoothRangePercentage(0f, 10f, 0f), 4);
        Assert.Equal(0.5f, MathHelper.GetSmoothRangePercentage(0f, 10f, 5f), 4);
        Assert.Equal(new Color(52f / 255f, 52f / 255f, 161f / 255f, 0f), MathHelper.ReadHexColor("3434A1"));
        Assert.Equal(-1, MathHelper.ReadHexCharValue('a'));
        Texture2D black = Texture2DHelper.GetBlackImage();
        Assert.Same(black, Texture2DHelper.GetBlackImage());
        Texture2D copy = new Texture2D(1, 1);
        Texture2DHelper.CopyImageToImage(black, copy);
        Assert.Equal(Color.black, copy.GetPixel(0, 0));
    }
}
