/*
 * Exercises the two-way Portal and the one-way SinglePortal. It builds doorways with the RoomTests
 * helpers, moves the player a fixed step per frame along its facing, and checks where the player,
 * its velocity, gravity and the portal cameras' render textures end up. On a Portal, each doorway
 * gets a trigger child whose PortalActivator refers back to it, and thisPortal follows the doorway
 * the player is at. SinglePortals sit under a root object that zones and floor areas switch on,
 * and that one-shot teleports remove. The last test drives this through SinglePortalActivator.
 */
using UnityEngine;
using Xunit;
using static RoomTests;

public class PortalTests : EngineTest
{
    /// <summary>
    /// Reads the alpha of the first material's _TintColor, which the hallway test reads as how
    /// visible the exit is.
    /// </summary>
    static float Tint(GameObject doorway) { return doorway.renderer.materials[0].GetColor("_TintColor").a; }

    /// <summary>A doorway quad facing +z; for a Portal, with the trigger child that tells the portal the player came in here.</summary>
    static GameObject Doorway(string name, Vector3 at, Portal portal = null)
    {
        GameObject door = Make(name, at, null, typeof(MeshRenderer));
        if (portal != null)
            Box(name + " Trigger", at, V(2, 2, 3), 0, door.transform, true).AddComponent<PortalActivator>().portalScript = portal;
        return door;
    }

    /// <summary>
    /// Set by BuildPlayer and moved by Walk.
    /// </summary>
    GameObject player;

    /// <summary>The player facing -z with its camera, walking forward.</summary>
    void BuildPlayer(Vector3 at)
    {
        player = Make("Player", at, null, typeof(CharacterController));
        player.tag = "Player";
        Make("Main Camera", at + Vector3.up * 0.6f, player.transform, typeof(Camera)).tag = "MainCamera";
        // The player is turned 180° so its forward is -z, toward doorways placed at z 0 and z 6.
        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        // Vertical is held, although Walk moves the transform itself.
        Host.SetAxis("Vertical", 1f);
    }

    void Walk(int frames, float step)
    {
        for (int i = 0; i < frames; i++)
        {
            // Moves the transform directly along the current forward, so after a teleport the walk
            // goes on in the new facing.
            player.transform.position += player.transform.forward * step;
            Host.Step(1);
        }
    }

    Portal BuildPortal(bool secondPair)
    {
        Portal portal = null;
        Host.Build(() =>
        {
            // The player starts at z 2.5 facing the entrance at z 0, and the exit lies 20 along x.
            BuildPlayer(V(0, 1, 2.5f));
            portal = Make("Portal", Vector3.zero).AddComponent<Portal>();
            portal.portalProjection = Shader.Find("Portal/Projection");
            portal.doublePortalTFM = Make("Double Portal", Vector3.zero).transform;
            portal.doublePortalTFM.rotation = Quaternion.Euler(0f, 180f, 0f);
            portal.entrance = Doorway("Entrance", V(0, 1, 0), portal);
            portal.exit = Doorway("Exit", V(20, 1, 0), portal);
            // thisPortal starts at the exit.
            portal.thisPortal = portal.exit;
            portal.hasPortalNextToIt = secondPair;
            if (!secondPair) return;
            portal.entrance_2 = Doorway("Entrance 2", V(0, 1, 6), portal);
            portal.exit_2 = Doorway("Exit 2", V(20, 1, 6), portal);
        });
        return portal;
    }

    [Fact]
    public void APortalShowsTheFarSideAndMovesThePlayerThroughIt()
    {
        Portal portal = BuildPortal(false);
        // Sixteen steps of 0.125 bring the player 2 closer, to z 0.5, and thisPortal switches to
        // the entrance. The portal camera stands at (20,1.6,-0.5) looking +z: the player camera's
        // offset of (0,0.6,0.5) from the entrance, turned round behind the exit.
        Walk(16, 0.125f);
        Assert.Same(portal.entrance, portal.thisPortal);
        Transform view = Portal.portalCamera.transform;
        Near(V(20, 1.6f, -0.5f), view.position);
        Near(Vector3.forward, view.forward);
        Assert.Same(Portal.portalCamera.targetTexture, portal.entrance.renderer.materials[0].GetTexture("_RenderToTex"));

        // One more step carries the player through to (20,1,-0.075), facing +z.
        Walk(1, 0.125f);
        Near(V(20, 1, -0.075f), player.transform.position);
        Near(Vector3.forward, player.transform.forward);
        // Eight steps of 0.125 move the player 1 on, from z -0.075 to 0.925, and thisPortal is
        // back at the exit.
        Walk(8, 0.125f);
        Assert.Same(portal.exit, portal.thisPortal);
        Near(V(20, 1, 0.925f), player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ADoorwayFacingBackAlongTheWorldAxisStillMovesThePlayerThroughIt()
    {
        Portal portal = BuildPortal(false);
        // The entrance now faces -z and the exit moves to x 8. Coming from z -2.5 facing +z, 17
        // steps bring the player through to (8,1,-0.075).
        portal.entrance.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        portal.exit.transform.position = V(8, 1, 0);
        player.transform.position = V(0, 1, -2.5f);
        player.transform.rotation = Quaternion.identity;
        Walk(17, 0.125f);
        Assert.Same(portal.entrance, portal.thisPortal);
        Near(V(8, 1, -0.075f), player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASecondDoorwayPairTakesThePlayerToItsOwnExit()
    {
        Portal portal = BuildPortal(true);
        // Starting at z 8.5, 17 steps reach the second entrance at z 6 and come out at
        // (20,1,5.925). The second exit's material shows portalCamera_2's texture.
        player.transform.position = V(0, 1, 8.5f);
        Walk(17, 0.125f);
        Assert.Same(portal.entrance_2, portal.thisPortal);
        Near(V(20, 1, 5.925f), player.transform.position);
        Assert.Same(Portal.portalCamera_2.targetTexture, portal.exit_2.renderer.materials[0].GetTexture("_RenderToTex"));
        Assert.Empty(Host.Errors);
    }

    /// <summary>A SinglePortal on a child of its root, the object that is switched on and off and that a one-shot teleport removes.</summary>
    static SinglePortal SinglePortalUnder(string root, Vector3 entrance, Vector3 exit, Quaternion exitTurn)
    {
        // The script sits on a child, so portal.transform.parent is its root.
        SinglePortal portal = Make(root + " Script", Vector3.zero, Make(root, Vector3.zero).transform).AddComponent<SinglePortal>();
        portal.portalProjection = Shader.Find("Portal/Projection");
        portal.entrance = Doorway(root + " Entrance", entrance);
        portal.exit = Doorway(root + " Exit", exit);
        portal.exit.transform.rotation = exitTurn;
        return portal;
    }

    SinglePortal BuildSinglePortal(Vector3 playerAt, Quaternion exitTurn)
    {
        SinglePortal portal = null;
        Host.Build(() =>
        {
            BuildPlayer(playerAt);
            portal = SinglePortalUnder("Hall Portal", V(0, 1, 0), V(6, 1, 0), exitTurn);
            // The portal starts disabled, so only the zone can switch it on.
            portal.enabled = false;
            // The entrance gets a collider, which enabling the portal removes.
            portal.entrance.AddComponent<BoxCollider>();
            // The zone is a trigger under the portal's root, around the entrance.
            ActivateCurrentPortal zone = Box("Portal Zone", Vector3.up, Vector3.one * 3f, 0, portal.transform.parent, true).AddComponent<ActivateCurrentPortal>();
            zone.portalScript = portal;
        });
        return portal;
    }

    [Fact]
    public void ASinglePortalSwitchedOnByItsZoneMovesThePlayerWithItsVelocityAndGravity()
    {
        SinglePortal portal = BuildSinglePortal(V(0, 1, 3), Quaternion.Euler(10f, 0f, 0f));
        // From z 3, two steps of 0.25 leave the player outside the zone, and four more bring it in
        // and enable the portal.
        Walk(2, 0.25f);
        Assert.False(portal.enabled);
        Walk(4, 0.25f);
        Assert.True(portal.enabled);
        Assert.Null(portal.entrance.collider);
        Rigidbody body = player.rigidbody;
        // The velocity points along -z, into the entrance.
        body.velocity = V(0, 0, -2);

        Walk(5, 0.25f);
        Transform exit = portal.exit.transform;
        // After the teleport the player stands 0.06 behind the exit along its forward, facing that
        // forward.
        Near(exit.position - exit.forward * 0.06f, player.transform.position);
        Near(exit.forward, player.transform.forward);
        // Gravity is turned to the player's down, and the exit's 10° pitch tilts it, so its y is
        // above -9.8.
        Near(player.transform.up * -9.81f, Physics.gravity);
        Assert.True(Physics.gravity.y > -9.8f);
        Host.Step(1);
        // One frame later the speed of 2 points along the exit's forward, and the one-shot portal
        // is gone.
        Near(exit.forward * 2f, body.velocity);
        Assert.False(portal);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ASinglePortalWhoseExitFacesBackStillMovesThePlayerThroughItsEntrance()
    {
        BuildSinglePortal(V(0, 1, 3), Quaternion.Euler(0f, 180f, 0f));
        // With the exit turned to face -z, 11 steps of 0.25 still arrive at (6,1,0.06).
        Walk(11, 0.25f);
        Near(V(6, 1, 0.06f), player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AfterATeleportTheSinglePortalDoesNotTakeThePlayerStraightBack()
    {
        // Starting 0.1 in front of the entrance, the player is moved through in one frame. Three
        // more frames leave it at (6,1,0.09), at the exit doorway, without a return trip.
        SinglePortal portal = BuildSinglePortal(V(0, 1, 0.1f), Quaternion.identity);
        Host.Step(1);
        Near(V(6, 1, 0.09f), player.transform.position);
        Host.Step(3);
        Near(V(6, 1, 0.09f), player.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AHallwayExitShowsOnlyOverTheRoomCheckOfItsRoom()
    {
        SinglePortal portal = BuildSinglePortal(V(3, 1, 4), Quaternion.identity);
        GameObject ward = null;
        Host.Build(() =>
        {
            ward = Box("Ward Check", V(3, 0, 4), V(4, 0.2f, 4));
            Box("Hall Check", V(3, 0, -4), V(4, 0.2f, 4));
        });
        // Setting hallwayPortal with no currentRoomCheck leaves the exit's tint alpha at 1 and
        // logs no error.
        portal.hallwayPortal = true;
        portal.enabled = true;
        Host.Step(1);
        Assert.Empty(Host.Errors);
        Assert.Equal(1f, Tint(portal.exit));

        // With the ward check under the player, maxFadeDistance becomes 9 and the tint partly
        // fades. Over the hall check the alpha is 1 again.
        portal.currentRoomCheck = ward;
        Host.Step(1);
        Assert.Equal(9f, portal.maxFadeDistance);
        Assert.InRange(Tint(portal.exit), 0.3f, 0.9f);
        player.transform.position = V(3, 1, -4);
        Host.Step(1);
        Assert.Equal(1f, Tint(portal.exit));
    }

    [Fact]
    public void TheFloorUnderThePlayerPicksThePortalsAndTheBalconyPortalGoesWithItsMarker()
    {
        GameObject[] portals = null;
        GameObject marker = null, balcony = null;
        SinglePortal hall = null;
        Host.Build(() =>
        {
            BuildPlayer(V(0, 1, 0));
            // The ground on layer 8 lies under every area and room check.
            Box("Ground", Vector3.down, V(80, 1, 80), 8);
            SinglePortalActivator activator = Make("Portal Activator", Vector3.zero).AddComponent<SinglePortalActivator>();
            hall = SinglePortalUnder("Hall Portal", V(8, 1, -1), V(-20, 1, 0), Quaternion.identity);
            hall.oneShotPortal = false;
            portals = activator.portals = new[] { SinglePortalUnder("Ward Portal", V(0, 1, -1), V(20, 1, 0), Quaternion.identity).transform.parent.gameObject, hall.transform.parent.gameObject };
            activator.portalArea = new[] { Box("Ward Area", V(0, 0.1f, 0), V(4, 0.2f, 4)), Box("Hall Area", V(-20, 0.1f, 0), V(4, 0.2f, 4)) };
            activator.roomChecks = new[] { Box("Ward RoomCheck", V(20, 0.1f, 0), V(4, 0.2f, 4)), Box("Hall RoomCheck", V(8, 0.1f, 0), V(4, 0.2f, 4)) };
            // All portal roots start inactive, and the activator sets them from the floor under
            // the player.
            foreach (GameObject p in portals) p.SetActive(false);
            marker = Make("Balcony Door", Vector3.zero);
            marker.tag = "DestroyBalconyPortal";
            balcony = Make("Balcony Portal", Vector3.zero);
            balcony.tag = "BalconyPortal";
            Make("Balcony Watch", Vector3.zero).AddComponent<DeletionOfBalconyPortal>();
        });
        // The first frame switches both portals on. The second leaves only the ward portal, whose
        // area the player stands in.
        Host.Step(1);
        Assert.True(portals[0].activeSelf && portals[1].activeSelf);
        Host.Step(1);
        Assert.True(portals[0].activeSelf);
        Assert.False(portals[1].activeSelf);
        Rigidbody body = player.rigidbody;
        body.velocity = V(0, 0, -2);
        // Walking through the ward portal lands the player at (20,1,0.19), turns the velocity of
        // -2 along z into +2, and destroys the one-shot ward root.
        Walk(4, 0.25f);
        Near(V(20, 1, 0.19f), player.transform.position);
        Host.Step(1);
        Near(V(0, 0, 2), body.velocity);
        Assert.False(portals[0]);

        // At x 8 facing -z, the player is over the hall room check, which switches the hall portal
        // on.
        player.transform.position = V(8, 1, 0);
        player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Host.Step(1);
        Assert.True(portals[1].activeSelf);
        body.velocity = V(0, 0, -2);
        Walk(4, 0.25f);
        Host.Step(1);
        Near(V(0, 0, 2), body.velocity);
        // With oneShotPortal false, the hall portal stays alive and enabled after use.
        Assert.True(portals[1] && hall.enabled);

        Assert.True(balcony);
        // Destroying the object tagged DestroyBalconyPortal removes the one tagged BalconyPortal
        // within two frames.
        Object.Destroy(marker);
        Host.Step(2);
        Assert.False(balcony);
        Assert.Empty(Host.Errors);
    }
}
