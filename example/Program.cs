/*
 * Drives the game without an editor or screen. It registers a builder for the Menu and Level
 * scenes that creates each object and sets the scripts' fields by hand, then steps the engine at
 * 1/60 s a frame for at most 3600 frames. PlayerInput yields wait conditions. Each frame the
 * current condition is checked before Engine.Step, and once it is true the script runs on to its
 * next yield, setting axes or a click for that frame. Scene loads take effect at the end of a
 * step, so a scene's Start calls come one frame after it is built. Once a simulated second the
 * scene, the player's position and health and the guard's state are logged, and the exit code is 0
 * only if Application.quitting fired.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: builds the two scenes from the project's scripts with their fields set as
/// the editor would, then plays frames at 60 a second with a player's input, until the game quits.
/// </summary>
public static class Program
{
    /// <summary>
    /// The player and the wall share this layer, so the field of view's mask 1 &lt;&lt; 8 = 256
    /// lets its raycasts stop on either box.
    /// </summary>
    const int Obstacles = 8;

    static int Main()
    {
        var quit = false;
        // The flag is read at the top of the loop, so the frame in which Application.Quit is
        // called still runs to its end.
        Application.quitting += () => { quit = true; Debug.Log("-- Application.quitting: the game quits."); };
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Level", BuildLevel);
        SceneManager.LoadScene("Menu");

        var input = PlayerInput().GetEnumerator();
        Func<bool> waitFor = () => true;
        // 3600 frames are 60 simulated seconds; if the script has not quit by then, the loop stops
        // and Main returns 1.
        for (int frame = 1; !quit && frame <= 60 * 60; frame++)
        {
            // When the current wait is met, MoveNext runs the script to its next yield, so axes
            // and clicks set there are seen by this frame's physics and Update; once the script
            // ends, MoveNext returns false and the last condition stays.
            if (waitFor() && input.MoveNext()) waitFor = input.Current;
            Engine.Step(1f / 60f);
            if (frame % 60 != 0) continue;
            // Null while the Menu is active, which cuts the log line down to the scene name.
            var player = Find<PlayerHealth>();
            Debug.Log($"-- {SceneManager.GetActiveScene().name}" + (player == null ? ""
                : $": player at {player.transform.position}, health {player.currentHealth}; guard {Find<Guard>().state}"));
        }
        return quit ? 0 : 1;
    }

    /// <summary>Clicks Play, walks, throws a bottle, waits to be seen and hit, leaves by the exit, quits.</summary>
    static IEnumerable<Func<bool>> PlayerInput()
    {
        yield return After(2.5f);
        Click(0, 1);
        yield return After(0.5f);
        Input.SetAxisRaw("Horizontal", 1);
        yield return After(1f);
        Input.SetAxisRaw("Horizontal", 0);
        Click(5, 0);
        yield return After(1f);
        Input.SetAxisRaw("Horizontal", 1);
        // These conditions assume the Level is loaded: with no PlayerHealth, Find returns null and
        // the lambda throws.
        yield return () => Find<PlayerHealth>().transform.position.x >= 9;
        Input.SetAxisRaw("Horizontal", 0);
        yield return () => Find<PlayerHealth>().currentHealth < 100;
        Input.SetAxisRaw("Vertical", 1);
        // Only the scene name is checked, so this also passes if the player's death sends the game
        // back to the Menu.
        yield return () => SceneManager.GetActiveScene().name == "Menu";
        Input.SetAxisRaw("Vertical", 0);
        yield return After(2.5f);
        Click(0, -1);
    }

    static Func<bool> After(float seconds)
    {
        // The deadline comes from Time.time when the script reaches this yield, before that
        // frame's step; the first After(2.5f) ends at Time.time 2.5.
        var end = Time.time + seconds;
        return () => Time.time >= end;
    }

    /// <summary>Clicks the screen this many units from the camera's centre.</summary>
    static void Click(float x, float y)
    {
        // 108 pixels a unit follows from the camera: orthographic size 5 over a 1080-pixel height
        // gives 10/1080 units a pixel, around the centre (960, 540); Click(0, 1) is pixel (960,
        // 648), on the Play box at (0, 1).
        Input.mousePosition = new Vector3(960 + x * 108, 540 + y * 108);
        Input.SetMouseButtonDown(0);
    }

    static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y);
        // The position is set before the parent, and the parent setter keeps the world position,
        // so x and y stay world coordinates for children such as the waypoints.
        gameObject.transform.parent = parent;
        return gameObject;
    }

    /// <summary>An object with a box collider of the given size.</summary>
    static GameObject Box(string name, float x, float y, float width, float height, bool isTrigger)
    {
        var gameObject = Make(name, x, y);
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return gameObject;
    }

    static void BuildMenu()
    {
        Make("Main Camera", 0, 0).AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var fade = Make("Fade", 0, 0);
        fade.AddComponent<SpriteRenderer>();
        fade.AddComponent<FadeIn>();
        var play = Box("Play button", 0, 1, 3, 1, false);
        var changer = play.AddComponent<SceneChangerClick>();
        play.AddComponent<MyButton>().onClick.AddListener(() => changer.ChangeScene("Level"));
        var quitButton = Box("Quit button", 0, -1, 3, 1, false);
        quitButton.AddComponent<MyButton>().onClick.AddListener(quitButton.AddComponent<Quit>().ExitMyGameSadly);
    }

    static void BuildLevel()
    {
        var player = Box("Player", 0, 0, 1, 1, false);
        player.tag = "Player";
        player.layer = Obstacles;
        // Awake runs inside AddComponent, before any field below is set; Start runs on the next
        // Engine.Step, after all of them are in place.
        var health = player.AddComponent<PlayerHealth>();
        health.healthBar = Make("Health bar", 0, 0).AddComponent<HealthBar>();
        health.healthBar.slider = health.healthBar.gameObject.AddComponent<Slider>();
        health.onDeath.AddListener(() => SceneManager.LoadScene("Menu"));
        var movement = player.AddComponent<Movement>();
        movement.moveSpeed = 4f;
        movement.rb2d = player.AddComponent<Rigidbody2D>();
        movement.animator = player.AddComponent<Animator>();
        var thrower = player.AddComponent<BottleThrow>();
        thrower.aimTarget = Make("Aim marker", 0, 0).transform;
        thrower.bottlePrefab = Make("Bottle", 0, -20);
        thrower.throwDistance = 3f;
        thrower.bottleSpeed = 6f;
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<SorterPlease>();
        var follow = Make("Main Camera", 0, 0).AddComponent<CameraFollow>();
        follow.gameObject.AddComponent<Camera>();
        // target is private, so it is set by reflection; if the field is renamed, GetField returns
        // null and SetValue throws a NullReferenceException.
        typeof(CameraFollow).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(follow, player.transform);
        var guard = Make("Guard", 12, -6).AddComponent<Guard>();
        guard.animator = guard.gameObject.AddComponent<Animator>();
        guard.guardVisuals = Make("Guard visuals", 12, -6).transform;
        guard.patrolPath = Make("Patrol path", 0, 0).transform;
        guard.searchPattern = Make("Search pattern", 0, 0).transform;
        foreach (var (x, y) in new[] { (12, -6), (12, 6), (18, 6), (18, -6) }) Make("Waypoint", x, y, guard.patrolPath);
        foreach (var (x, y) in new[] { (0, 2), (2, 2), (2, 0) }) Make("Waypoint", x, y, guard.searchPattern);
        guard.dangerDistance = 1.5f;
        var fieldOfView = Make("Field of view", 12, -6).AddComponent<FieldOfView>();
        fieldOfView.gameObject.AddComponent<MeshFilter>();
        fieldOfView.guard = guard;
        fieldOfView.obstacleLayers = 1 << Obstacles;
        fieldOfView.isometricDistortion = 1f;
        Box("Wall", 4, -3, 6, 1, false).layer = Obstacles;
        Box("Safe zone", 9, 5, 3, 3, true).AddComponent<SafeZone>();
        var sound = Box("Sound trigger", 6, 0, 1, 1, true);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<PlaySoun>();
        var lamp = Make("Lamp", 2, 3);
        lamp.AddComponent<Light2D>().pointLightOuterRadius = 3f;
        var flicker = lamp.AddComponent<LightFlicker>();
        flicker.frequency = 1f;
        flicker.intensity = 0.5f;
        var exit = Box("Exit", 9, 9, 3, 1, true).AddComponent<SceneChanger>();
        exit.sceneToLoad = "Menu";
        exit.collidableObject = player.GetComponent<Collider2D>();
    }
}
