using UnityEngine;
using Xunit;

public class PortalTests : EngineTest
{
    static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false, Transform parent = null)
    {
        GameObject go = Make(name, position, parent);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1E-3f, expected + " != " + actual); }

    static float Tint(GameObject doorway) { return doorway.renderer.materials[0].GetColor("_TintColor").a; }

    /// <summary>A doorway quad facing +z; for a Portal, with the trigger child that tells the portal the player came in here.</summary>
    static GameObject Doorway(string name, Vector3 at, Portal portal = null)
    {
        GameObject door = Make(name, at);
        door.AddComponent<MeshRenderer>();
        if (portal != null)
            Box(name + " Trigger", at, new Vector3(2f, 2f, 3f), true, door.transform).AddComponent<PortalActivator>().portalScript = portal;
        return door;
    }

    GameObject player;

    /// <summary>The player facing -z with its camera, walking forward.</summary>
    void BuildPlayer(Vector3 at)
    {
        player = Make("Player", at);
        player.tag = "Player";
        player.layer = 12;
        player.AddComponent<CharacterController>();
        Make("Main Camera", at + Vector3.up * 0.6f, player.transform).AddComponent<Camera>().tag = "MainCamera";
        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.SetAxis("Vertical", 1f);
    }

    void Walk(int frames, float step)
    {
        for (int i = 0; i < frames; i++)
        {
            player.transform.position += player.transform.forward * step;
            Host.Step(1);
        }
    }

    Portal BuildPortal(bool secondPair)
    {
        Portal portal = null;
        Host.Build(() =>
        {
            BuildPlayer(new Vector3(0f, 1f, 2.5f));
            portal = Make("Portal", Vector3.zero).AddComponent<Portal>();
            portal.portalProjection = Shader.Find("Portal/Projection");
            portal.doublePortalTFM = Make("Double Portal", Vector3.zero).transform;
            portal.doublePortalTFM.rotation = Quaternion.Euler(0f, 180f, 0f);
            portal.entrance = Doorway("Entrance", new Vector3(0f, 1f, 0f), portal);
            portal.exit = Doorway("Exit", new Vector3(20f, 1f, 0f), portal);
            portal.thisPortal = portal.exit;
            portal.hasPortalNextToIt = secondPair;
            if (!secondPair) return;
            portal.entrance_2 = Doorway("Entrance 2", new Vector3(0f, 1f, 6f), portal);
            portal.exit_2 = Doorway("Exit 2", new Vector3(20f, 1f, 6f), portal);
        });
        return portal;
    }

    [Fact]
    public void APortalShowsTheFarSideAndMovesThePlayerThroughIt()
    {
        Portal portal = BuildPortal(false);
        Walk(16, 0.125f);
        Assert.Same(portal.entrance, portal.thisPortal);
        Transform view = Portal.portalCamera.transform;
        Near(new Vector3(20f, 1.6f, -0.5f), view.position);
        Near(Vector3.forward, view.forward);
        Assert.Same(Portal.portalCamera.targetTexture, portal.entrance.renderer.materials[0].GetTexture("_RenderToTex"));

        Walk(1, 0.125f);
        Near(new Vector3(20f, 1f, -0.075f), player.transform.position);
        Near(Vector3.forward, player.transform.forward);
        Walk(8, 0.125f);
        Assert.Same(portal.exit, portal.thisPortal);
        Near(new Vector3(20f, 1f, 0.925f), player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASecondDoorwayPairTakesThePlayerToItsOwnExit()
    {
        Portal portal = BuildPortal(true);
        player.transform.position = new Vector3(0f, 1f, 8.5f);
        Walk(17, 0.125f);
        Assert.Same(portal.entrance_2, portal.thisPortal);
        Near(new Vector3(20f, 1f, 5.925f), player.transform.position);
        Assert.Same(Portal.portalCamera_2.targetTexture, portal.exit_2.renderer.materials[0].GetTexture("_RenderToTex"));
        Assert.Empty(Host.Errors);
    }

    SinglePortal BuildSinglePortal(Vector3 playerAt, Quaternion exitTurn)
    {
        SinglePortal portal = null;
        Host.Build(() =>
        {
            BuildPlayer(playerAt);
            GameObject root = Make("Hall Portal", Vector3.zero);
            portal = Make("Portal Script", Vector3.zero, root.transform).AddComponent<SinglePortal>();
            portal.enabled = false;
            portal.portalProjection = Shader.Find("Portal/Projection");
            portal.entrance = Doorway("Entrance", new Vector3(0f, 1f, 0f));
            portal.entrance.AddComponent<BoxCollider>();
            portal.exit = Doorway("Exit", new Vector3(6f, 1f, 0f));
            portal.exit.transform.rotation = exitTurn;
            ActivateCurrentPortal zone = Box("Portal Zone", new Vector3(0f, 1f, 0f), Vector3.one * 3f, true, root.transform).AddComponent<ActivateCurrentPortal>();
            zone.portalScript = portal;
        });
        return portal;
    }

    [Fact]
    public void ASinglePortalSwitchedOnByItsZoneMovesThePlayerWithItsVelocityAndGravity()
    {
        SinglePortal portal = BuildSinglePortal(new Vector3(0f, 1f, 3f), Quaternion.Euler(10f, 0f, 0f));
        Walk(2, 0.25f);
        Assert.False(portal.enabled);
        Walk(4, 0.25f);
        Assert.True(portal.enabled);
        Assert.Null(portal.entrance.collider);
        Rigidbody body = player.rigidbody;
        body.velocity = new Vector3(0f, 0f, -2f);

        Walk(5, 0.25f);
        Transform exit = portal.exit.transform;
        Near(exit.position - exit.forward * 0.06f, player.transform.position);
        Near(exit.forward, player.transform.forward);
        Near(player.transform.up * -9.81f, Physics.gravity);
        Assert.True(Physics.gravity.y > -9.8f);
        Host.Step(1);
        Near(exit.forward * 2f, body.velocity);
        Assert.False(portal);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AfterATeleportTheSinglePortalDoesNotTakeThePlayerStraightBack()
    {
        SinglePortal portal = BuildSinglePortal(new Vector3(0f, 1f, 0.1f), Quaternion.identity);
        Host.Step(1);
        Near(new Vector3(6f, 1f, 0.09f), player.transform.position);
        Host.Step(3);
        Near(new Vector3(6f, 1f, 0.09f), player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHallwayExitShowsOnlyOverTheRoomCheckOfItsRoom()
    {
        SinglePortal portal = BuildSinglePortal(new Vector3(3f, 1f, 4f), Quaternion.identity);
        GameObject ward = null;
        Host.Build(() =>
        {
            ward = Box("Ward Check", new Vector3(3f, 0f, 4f), new Vector3(4f, 0.2f, 4f));
            Box("Hall Check", new Vector3(3f, 0f, -4f), new Vector3(4f, 0.2f, 4f));
        });
        portal.hallwayPortal = true;
        portal.enabled = true;
        Host.Step(1);
        Assert.Empty(Host.Errors);
        Assert.Equal(1f, Tint(portal.exit));

        portal.currentRoomCheck = ward;
        Host.Step(1);
        Assert.Equal(9f, portal.maxFadeDistance);
        Assert.InRange(Tint(portal.exit), 0.3f, 0.9f);
        player.transform.position = new Vector3(3f, 1f, -4f);
        Host.Step(1);
        Assert.Equal(1f, Tint(portal.exit));
    }

    [Fact]
    public void TheFloorUnderThePlayerPicksThePortalsAndTheBalconyPortalGoesWithItsMarker()
    {
        GameObject[] portals = null;
        GameObject marker = null, balcony = null;
        Host.Build(() =>
        {
            BuildPlayer(new Vector3(0f, 1f, 0f));
            Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f)).layer = 8;
            SinglePortalActivator activator = Make("Portal Activator", Vector3.zero).AddComponent<SinglePortalActivator>();
            portals = activator.portals = new[] { Make("Ward Portal", Vector3.zero), Make("Hall Portal", Vector3.zero) };
            activator.portalArea = new[] { Box("Ward Area", new Vector3(0f, 0.1f, 0f), new Vector3(4f, 0.2f, 4f)), Make("Hall Area", Vector3.zero) };
            activator.roomChecks = new[] { Make("Ward RoomCheck", Vector3.zero), Box("Hall RoomCheck", new Vector3(8f, 0.1f, 0f), new Vector3(4f, 0.2f, 4f)) };
            foreach (GameObject p in portals) p.SetActive(false);
            marker = Make("Balcony Door", Vector3.zero);
            marker.tag = "DestroyBalconyPortal";
            balcony = Make("Balcony Portal", Vector3.zero);
            balcony.tag = "BalconyPortal";
            Make("Balcony Watch", Vector3.zero).AddComponent<DeletionOfBalconyPortal>();
        });
        Host.Step(1);
        Assert.True(portals[0].activeSelf && portals[1].activeSelf);
        Host.Step(1);
        Assert.True(portals[0].activeSelf);
        Assert.False(portals[1].activeSelf);
        player.transform.position = new Vector3(8f, 1f, 0f);
        Host.Step(1);
        Assert.False(portals[0].activeSelf);
        Assert.True(portals[1].activeSelf);

        Assert.True(balcony);
        Object.Destroy(marker);
        Host.Step(2);
        Assert.False(balcony);
        Assert.Empty(Host.Errors);
    }
}
