/*
 * Drives movement, guard vision and chase, safe zones, scene exits, sound triggers and a
 * collider-based button through whole frames, building each scene from code with the SceneTest
 * helpers and checking state after a set number of Play frames. Player and GuardScene assemble the
 * shared pieces: a player with health, bar and collider, and a guard with patrol and search paths
 * plus a view cone on a separate object. Tests move objects by setting transform.position and set
 * Input values before playing frames, so each assertion reads what the components did during those
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PhysicsTests : SceneTest
{
    /// <summary>
    /// Layer index given to walls and to every object from Player; GuardScene turns it into the
    /// view's obstacle mask, 1 &lt;&lt; 8 = 256. Colliders left on the default layer, like the one
    /// at (0, 10) in the view test, are outside that mask.
    /// </summary>
    const int Obstacles = 8;

    /// <summary>
    /// Builds a tagged player with a collider, PlayerHealth and a HealthBar whose Slider sits on
    /// the same object, so damage tests can read the bar value straight from the returned
    /// component.
    /// </summary>
    static PlayerHealth Player(float x, float y)
    {
        var player = Make("Player", x, y);
        player.tag = "Player";
        player.layer = Obstacles;
        player.AddComponent<BoxCollider2D>();
        var health = player.AddComponent<PlayerHealth>();
        health.healthBar = player.AddComponent<HealthBar>();
        health.healthBar.slider = player.AddComponent<Slider>();
        return health;
    }

    /// <summary>A guard walking north from near (0,0) with its view cone, the player far out of sight.</summary>
    static (Guard, PlayerHealth, FieldOfView) GuardScene()
    {
        // The player starts 30 units to the side so the guard's first frames run with nobody in
        // view; tests then move it into the cone.
        var player = Player(30, 0);
        var guard = Make("Guard").AddComponent<Guard>();
        guard.animator = guard.gameObject.AddComponent<Animator>();
        guard.guardVisuals = Make("Visuals").transform;
        // Patrol runs straight north from (0, 0) to (0, 20); the three search waypoints form an L
        // two units out from the origin.
        guard.patrolPath = Path(new Vector3(0, 0), new Vector3(0, 20));
        guard.searchPattern = Path(new Vector3(0, 2), new Vector3(2, 2), new Vector3(2, 0));
        guard.dangerDistance = 2f;
        var view = Make("View");
        view.AddComponent<MeshFilter>();
        var fieldOfView = view.AddComponent<FieldOfView>();
        fieldOfView.guard = guard;
        fieldOfView.obstacleLayers = 1 << Obstacles;
        fieldOfView.isometricDistortion = 1f;
        // Ninety frames, 1.5 seconds at 60 a second, let the guard walk and the view build its
        // mesh before any assertion reads them.
        Play(90);
        return (guard, player, fieldOfView);
    }

    [Fact]
    public void MovementWalksAtMoveSpeedAndIgnoresInputOnceDead()
    {
        var player = Player(0, 0);
        var movement = player.gameObject.AddComponent<Movement>();
        movement.rb2d = player.gameObject.AddComponent<Rigidbody2D>();
        movement.animator = player.gameObject.AddComponent<Animator>();
        movement.moveSpeed = 4f;
        Input.SetAxisRaw("Horizontal", 1);
        Input.SetAxisRaw("Vertical", 1);
        // One frame first; the assertion below expects exactly one second of travel, the 60 frames
        // after it.
        Play(1);

        Play(60);
        // Diagonal input is expected to move at moveSpeed along the diagonal, not on each axis: 4
        // units in one second split as 4 / √2 ≈ 2.828 on x and on y.
        Assert.True(Vector3.Distance(new Vector3(2.828f, 2.828f), player.transform.position) < 0.01f);
        Assert.Equal((1, 1, true), (movement.animator.GetInteger("Horizontal"), movement.animator.GetInteger("Vertical"), movement.animator.GetBool("Moving")));

        Input.SetAxisRaw("Horizontal", 0);
        Input.SetAxisRaw("Vertical", 0);
        Play(2);
        // Inputs go to zero for two frames before the kill; then, with health at zero, a
        // horizontal input of -1 for 30 frames must leave the position unchanged.
        player.TakeDamage(100);
        var stop = player.transform.position;
        Input.SetAxisRaw("Horizontal", -1);
        Play(30);
        Assert.Equal(stop, player.transform.position);
        // Once dead, the facing parameters keep their last value of (1, 1) while Moving reads
        // false.
        Assert.Equal((1, 1, false), (movement.animator.GetInteger("Horizontal"), movement.animator.GetInteger("Vertical"), movement.animator.GetBool("Moving")));
    }

    [Fact]
    public void FieldOfViewFansOutStopsAtWallsAndSeesOnlyALivingPlayer()
    {
        // The wall spans x from -1 to 1 and y from 13.5 to 14.5, straight ahead of a guard walking
        // north, so the centre ray stops at its near face, y = 13.5.
        var wall = Make("Wall", 0, 14);
        wall.layer = Obstacles;
        wall.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
        // This collider is on the default layer and lies on the centre ray's way to the wall, yet
        // the expected ray end at 13.5 shows it does not cut the view.
        Make("Off the mask", 0, 10).AddComponent<BoxCollider2D>();
        var (guard, player, view) = GuardScene();

        var mesh = view.GetComponent<MeshFilter>().mesh;
        // Expected counts: 52 vertices, with ray ends from index 1 to 51 and the middle ray at 26,
        // and 150 indices, which is 50 triangles of three.
        Assert.Equal((52, 150), (mesh.vertices.Length, mesh.triangles.Length));
        Assert.True(Vector3.Distance(new Vector3(0, 13.5f), view.transform.position + mesh.vertices[26]) < 0.01f);
        // The outer rays, unblocked, end at (∓13.435, 13.435) in mesh coordinates: 19 units at 45°
        // either side of north (13.435 × √2 ≈ 19), a 90° cone.
        Assert.True(Vector3.Distance(new Vector3(-13.435f, 13.435f), mesh.vertices[1]) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(13.435f, 13.435f), mesh.vertices[51]) < 0.01f);

        // A dead player five units straight ahead is inside the cone, yet the guard must keep
        // patrolling.
        var dead = Player(0, guard.transform.position.y + 5);
        dead.TakeDamage(100);
        Play(10);
        Assert.Equal(Guard.GuardState.Patrolling, guard.state);

        // The living player at an offset of (2, 5) sits about 22° off the guard's heading and
        // about 5.4 units away, inside the cone, so one frame is enough to switch to Chasing.
        player.transform.position = guard.transform.position + new Vector3(2, 5);
        Play(1);
        Assert.Equal(Guard.GuardState.Chasing, guard.state);
    }

    [Fact]
    public void GuardChasesAndHitsOncePerCooldown()
    {
        var (guard, player, _) = GuardScene();
        player.transform.position = guard.transform.position + new Vector3(3, 6);
        Play(2);
        var before = guard.transform.position;
        Play(1);
        // After two frames, one frame's step must be 10/60 unit, a chase speed of 10 units a
        // second; the 3 is the decimal precision of the comparison.
        Assert.Equal(10f / 60f, Vector3.Distance(before, guard.transform.position), 3);

        // Plays until the first hit, capped at 120 frames so a guard that never arrives fails the
        // next assertion instead of looping on.
        for (int i = 0; i < 120 && player.currentHealth == 100; i++) Play(1);
        // Each hit takes 10 health, and the bar's slider follows the same value.
        Assert.Equal((90, 90f), (player.currentHealth, player.healthBar.slider.value));
        Assert.True(Vector3.Distance(player.transform.position, guard.transform.position) <= guard.dangerDistance);
        // No second hit in the next 170 frames but one within 20 more, so the time between hits
        // ends between 171 and 190 frames, about three seconds.
        Play(170);
        Assert.Equal(90, player.currentHealth);
        Play(20);
        Assert.Equal(80, player.currentHealth);

        // At 80 per hit the remaining 80 health drops to 0 on the next hit; a dead player must
        // send the guard back to Patrolling within 500 frames.
        guard.damageAmount = 80;
        Play(500);
        Assert.Equal((true, Guard.GuardState.Patrolling), (player.isDead, guard.state));
    }

    [Fact]
    public void GuardThatLosesThePlayerTurnsSearchesThenReturnsToPatrol()
    {
        var (guard, player, _) = GuardScene();
        // followTime is set before the single frame in which the player is seen; the player is
        // then sent to (100, 100), far outside the cone.
        guard.followTime = 2f;
        player.transform.position = guard.transform.position + new Vector3(3, 6);
        Play(1);
        player.transform.position = new Vector3(100, 100);

        // Records each change of state, starting from Chasing; the loop ends once four states are
        // recorded or after 600 frames, ten seconds.
        var states = new List<Guard.GuardState> { Guard.GuardState.Chasing };
        Vector3 stop = default;
        var searched = false;
        for (int i = 0; i < 600 && states.Count < 4; i++)
        {
            Play(1);
            if (states[^1] != guard.state) states.Add(guard.state);
            // stop ends up as the last position the guard held while Waiting.
            if (guard.state == Guard.GuardState.Waiting) stop = guard.transform.position;
            foreach (Transform waypoint in guard.searchPattern)
            {
                // searched turns true once, during SearchPatterning, the guard stands within 0.001
                // of any search waypoint.
                searched |= guard.state == Guard.GuardState.SearchPatterning && Vector3.Distance(waypoint.position, guard.transform.position) < 0.001f;
            }
        }

        Assert.Equal(new[] { Guard.GuardState.Chasing, Guard.GuardState.Waiting, Guard.GuardState.SearchPatterning, Guard.GuardState.Patrolling }, states);
        // The search pattern is expected to be detached from any parent and moved to where the
        // guard waited, so its waypoints are laid out around that spot.
        Assert.Null(guard.searchPattern.parent);
        Assert.Equal(stop, guard.searchPattern.position);
        Assert.True(searched);
        Assert.Contains("Returning to patrol, it had to be a wind.", Log);
    }

    [Fact]
    public void SafeZoneFollowsOnlyThePlayer()
    {
        // The 4 × 4 trigger centred on (10, 0) covers x 8 to 12 and y -2 to 2.
        var zone = Make("Zone", 10, 0);
        var box = zone.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(4, 4);
        var safeZone = zone.AddComponent<SafeZone>();
        var (enters, exits) = (0, 0);
        safeZone.onEnter.AddListener(() => enters++);
        safeZone.onExit.AddListener(() => exits++);
        var player = Make("Player");
        player.tag = "Player";
        player.AddComponent<BoxCollider2D>();
        var crate = Make("Crate");
        crate.AddComponent<BoxCollider2D>();

        // (9, 1) is inside the zone; after two frames onEnter has fired exactly once.
        player.transform.position = new Vector3(9, 1);
        Play(2);
        Assert.Equal((true, 1, 0), (safeZone.isSafe, enters, exits));
        player.transform.position = new Vector3(0, 0);
        Play(1);
        Assert.Equal((false, 1, 1), (safeZone.isSafe, enters, exits));
        // An untagged crate passing in and out must neither change isSafe nor raise either event.
        crate.transform.position = new Vector3(10, 0);
        Play(1);
        crate.transform.position = new Vector3(0, 0);
        Play(1);
        Assert.Equal((false, 1, 1), (safeZone.isSafe, enters, exits));
    }

    [Fact]
    public void SceneChangerLoadsOnlyForItsCollider()
    {
        // Menu is registered with an empty builder, so a load by that name succeeds without making
        // objects.
        SceneManager.Register("Menu", () => { });
        var exit = Make("Exit", 5, 0);
        exit.AddComponent<BoxCollider2D>().isTrigger = true;
        var changer = exit.AddComponent<SceneChanger>();
        changer.sceneToLoad = "Menu";
        var player = Make("Player").AddComponent<BoxCollider2D>();
        changer.collidableObject = player;
        var guard = Make("Guard").AddComponent<BoxCollider2D>();

        // The guard's collider sits on the exit trigger, but only the assigned collidableObject
        // may load, so no scene is active yet and its name reads null.
        guard.transform.position = new Vector3(5, 0);
        Play(2);
        Assert.Null(SceneManager.GetActiveScene().name);
        // (5, 0.5) still overlaps the exit box, so the player's entry loads Menu within one frame.
        player.transform.position = new Vector3(5, 0.5f);
        Play(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SoundTriggersPlayWhenAColliderEnters()
    {
        // With unit boxes, the triggers at y 0 and 1.2 span y -0.5 to 0.5 and 0.7 to 1.7; a unit
        // walker at y 0.6 covers 0.1 to 1.1 and enters both at once.
        var first = Make("Sound", 3, 0);
        var firstSource = first.AddComponent<AudioSource>();
        first.AddComponent<BoxCollider2D>().isTrigger = true;
        first.AddComponent<PlaySoun>();
        var second = Make("Other sound", 3, 1.2f);
        var secondSource = second.AddComponent<AudioSource>();
        second.AddComponent<BoxCollider2D>().isTrigger = true;
        second.AddComponent<PlaySoundOnEnter1>();
        var walker = Make("Walker");
        walker.AddComponent<BoxCollider2D>();

        // At the origin the walker's box ends at x 0.5, short of the triggers at x 2.5 to 3.5, so
        // both sources must stay silent.
        Play(2);
        Assert.False(firstSource.isPlaying || secondSource.isPlaying);
        walker.transform.position = new Vector3(3, 0.6f);
        Play(1);
        Assert.True(firstSource.isPlaying && secondSource.isPlaying);
    }

    [Fact]
    public void MyButtonRunsOnClickOnlyWhenItsColliderIsClicked()
    {
        Make("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var button = Make("Quit button", 2, 1);
        button.AddComponent<BoxCollider2D>();
        var quit = button.AddComponent<Quit>();
        button.AddComponent<MyButton>().onClick.AddListener(quit.ExitMyGameSadly);
        var quits = 0;
        Application.quitting += () => quits++;

        // Screen points are the centre (960, 540) plus 108 pixels per world unit, so this click
        // lands at world (5, 5), off the button at (2, 1).
        Input.mousePosition = new Vector3(960 + 5 * 108, 540 + 5 * 108);
        Input.SetMouseButtonDown(0);
        Play(1);
        Assert.Equal(0, quits);
        // This click maps to (2, 1), the button's centre, so onClick runs ExitMyGameSadly, which
        // raises Application.quitting on this non-editor setup, and the log must contain Klik.
        Input.mousePosition = new Vector3(960 + 2 * 108, 540 + 1 * 108);
        Input.SetMouseButtonDown(0);
        Play(1);
        Assert.Equal(1, quits);
        Assert.Contains("Klik", Log);
    }
}
