/*
 * Checks single gameplay scripts one at a time: sprite sorting, fades, light flicker, camera
 * follow, player health, quitting, click scene changes, bottle throwing and guard patrol. Each
 * test builds the needed objects with Make or Path, sets public fields, plays whole frames and
 * asserts on the resulting components, the captured log, or Application and SceneManager state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScriptTests : SceneTest
{
    [Fact]
    public void SorterPleaseOrdersByHeightOfItsSortPoint()
    {
        // Sort order is expected to be minus the sort point's y times 100: y 1.23 gives -123 on
        // both the renderer and the SortingGroup, 2 gives -200, and a sortTransform at y -0.5
        // gives 50 though the object itself sits at y 5.
        var moving = Make("Moving", 0, 1.23f);
        var movingRenderer = moving.AddComponent<SpriteRenderer>();
        var movingGroup = moving.AddComponent<SortingGroup>();
        moving.AddComponent<SorterPlease>();
        var fixedOne = Make("Static", 0, 2f);
        var fixedRenderer = fixedOne.AddComponent<SpriteRenderer>();
        fixedOne.AddComponent<SorterPlease>().staticObject = true;
        var feet = Make("Feet", 0, -0.5f);
        var withFeet = Make("WithFeet", 0, 5f);
        var feetRenderer = withFeet.AddComponent<SpriteRenderer>();
        withFeet.AddComponent<SorterPlease>().sortTransform = feet.transform;

        Play(1);
        Assert.Equal((-123, -123, -200, 50), (movingRenderer.sortingOrder, movingGroup.sortingOrder, fixedRenderer.sortingOrder, feetRenderer.sortingOrder));

        // After both move to y -2, the moving one re-sorts to 200 while the one marked
        // staticObject keeps -200 from its first frame.
        moving.transform.position = new Vector3(0, -2f);
        fixedOne.transform.position = new Vector3(0, -2f);
        Play(1);
        Assert.Equal((200, -200), (movingRenderer.sortingOrder, fixedRenderer.sortingOrder));
    }

    [Fact]
    public void FadeInGoesFromOpaqueToClearThenCompletesOnce()
    {
        var fader = Make("Fade");
        var sprite = fader.AddComponent<SpriteRenderer>();
        // The starting alpha of 0.2 is overwritten: after the first frame alpha is 1, then it
        // falls to about 0.5 at half of the one-second duration and near 0 by its end.
        sprite.color = new Color(1, 1, 1, 0.2f);
        var fadeIn = fader.AddComponent<FadeIn>();
        fadeIn.fadeDuration = 1f;
        var completions = 0;
        fadeIn.onFadeInComplete.AddListener(() => completions++);

        Play(1);
        Assert.Equal(1f, sprite.color.a);
        Play(30);
        Assert.InRange(sprite.color.a, 0.45f, 0.55f);
        Play(60);
        Assert.InRange(sprite.color.a, 0f, 0.02f);
        // Completion fires once, and the component ends disabled.
        Assert.Equal(1, completions);
        Assert.False(fadeIn.enabled);
    }

    [Fact]
    public void LightFlickerWandersNearItsStartAndKeepsTheInnerRadiusInRange()
    {
        // Starting at (3, 4) with intensity 2, every frame must stay within one unit of the start
        // on each axis, with the inner radius between 2 and 4 under an outer radius of 4.
        var lamp = Make("Lamp", 3, 4);
        var light = lamp.AddComponent<Light2D>();
        light.pointLightOuterRadius = 4f;
        var flicker = lamp.AddComponent<LightFlicker>();
        flicker.frequency = 3f;
        flicker.intensity = 2f;

        var positions = new HashSet<Vector3>();
        for (int i = 0; i < 300; i++)
        {
            Play(1);
            Assert.InRange(lamp.transform.localPosition.x, 2f, 4f);
            Assert.InRange(lamp.transform.localPosition.y, 3f, 5f);
            Assert.InRange(light.pointLightInnerRadius, 2f, 4f);
            positions.Add(lamp.transform.localPosition);
        }
        // More than 100 distinct positions in 300 frames shows the light keeps moving rather than
        // settling.
        Assert.True(positions.Count > 100);
    }

    [Fact]
    public void CameraFollowClosesOnItsTarget()
    {
        var target = Make("Player", 4, -3);
        var follower = Make("Camera").AddComponent<CameraFollow>();
        // target is a private field, so reflection sets it.
        typeof(CameraFollow).GetField("target", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(follower, target.transform);

        // After 10 frames the camera is partway to x = 4; after 180 in all it must be within 0.01
        // of the target's x and y at z = -10.
        Play(10);
        Assert.InRange(follower.transform.position.x, 0.5f, 3.9f);
        Play(170);
        Assert.True(Vector3.Distance(follower.transform.position, new Vector3(4, -3, -10)) < 0.01f);
    }

    [Fact]
    public void PlayerHealthDrivesTheBarAndDiesAtZero()
    {
        var bar = Make("Bar").AddComponent<HealthBar>();
        bar.slider = bar.gameObject.AddComponent<Slider>();
        var health = Make("Player").AddComponent<PlayerHealth>();
        health.healthBar = bar;
        var deaths = 0;
        health.onDeath.AddListener(() => deaths++);
        // The first frame sets the bar's max and value to 100.
        Play(1);
        Assert.Equal((100f, 100f), (bar.slider.maxValue, bar.slider.value));

        health.TakeDamage(30);
        Assert.Equal((70, 70f, false, 0), (health.currentHealth, bar.slider.value, health.isDead, deaths));
        // 70 more brings health to exactly 0, which counts as death; the extra 10 afterwards must
        // not raise onDeath again.
        health.TakeDamage(70);
        Assert.Equal((0, 0f, true, 1), (health.currentHealth, bar.slider.value, health.isDead, deaths));
        health.TakeDamage(10);
        Assert.Equal(1, deaths);
    }

    [Fact]
    public void QuitOnlyLogsInTheEditorAndInWebGL()
    {
        var quit = Make("Quit").AddComponent<Quit>();
        var quits = 0;
        Application.quitting += () => quits++;

        // Editor and WebGL each only log their own message; only on another platform, here Linux,
        // is Application.quitting raised.
        Application.isEditor = true;
        quit.ExitMyGameSadly();
        Application.isEditor = false;
        Application.platform = RuntimePlatform.WebGLPlayer;
        quit.ExitMyGameSadly();
        Assert.Equal(0, quits);
        Assert.Contains("Cannot quit in the Unity Editor.", Log);
        Assert.Contains("Cannot quit in WebGL builds.", Log);

        Application.platform = RuntimePlatform.LinuxPlayer;
        quit.ExitMyGameSadly();
        Assert.Equal(1, quits);
    }

    [Fact]
    public void SceneChangerClickLoadsTheNamedSceneAtTheFrameEnd()
    {
        SceneManager.Register("Level", () => Make("Level thing").AddComponent<Animator>());
        var changer = Make("Menu thing").AddComponent<SceneChangerClick>();

        // An unregistered name changes nothing: after a frame the same changer is still found.
        changer.ChangeScene("Nowhere");
        Play(1);
        Assert.Same(changer, Object.FindObjectOfType<SceneChangerClick>());

        // The load waits for the frame's end: right after the call the changer still exists; after
        // the next frame Level is active, the changer is gone and the builder's Animator exists.
        changer.ChangeScene("Level");
        Assert.Same(changer, Object.FindObjectOfType<SceneChangerClick>());
        Play(1);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<SceneChangerClick>());
        Assert.NotNull(Object.FindObjectOfType<Animator>());
    }

    [Fact]
    public void BottleThrowAimsWithinReachThrowsOnClickAndWaitsOutTheCooldown()
    {
        var camera = Make("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        var thrower = Make("Player").AddComponent<BottleThrow>();
        thrower.aimTarget = Make("Aim").transform;
        thrower.bottlePrefab = Make("Bottle", 50, 50);
        thrower.throwDistance = 3f;
        thrower.bottleSpeed = 6f;
        // 8 units right of the screen's centre, at 108 pixels a unit.
        Input.mousePosition = new Vector3(960 + 8 * 108, 540);

        // The mouse is 8 units right, but throwDistance limits the aim to (3, 0, 0), three units
        // from the player at the origin.
        Play(1);
        Assert.Equal("(3.00, 0.00, 0.00)", thrower.aimTarget.position.ToString());
        // The first click throws; at 6 units a second, 3 units take 30 frames, well inside the 60
        // played. The click after those 60 frames is not answered, so 70 more frames still show a
        // single explosion.
        Input.SetMouseButtonDown(0);
        Play(60);
        Input.SetMouseButtonDown(0);
        Play(70);
        Assert.Single(Regex.Matches(Log, "Bottle Explode at \\(3.00, 0.00, 0.00\\)"));

        // A click 130 frames after the first is accepted, and its bottle explodes within the
        // following 60 frames.
        Input.SetMouseButtonDown(0);
        Play(60);
        Assert.Equal(2, Regex.Matches(Log, "Bottle Explode at").Count);
    }

    [Fact]
    public void GuardPatrolsItsWaypointsInALoop()
    {
        var guard = Make("Guard").AddComponent<Guard>();
        guard.animator = guard.gameObject.AddComponent<Animator>();
        guard.guardVisuals = Make("Visuals").transform;
        // A 4 × 4 square walked at 8 units a second takes 30 frames per side, so 600 frames give
        // five laps; the first six corners reached must be 0, 1, 2, 3 and then 0, 1 again.
        var corners = new[] { new Vector3(0, 0), new Vector3(4, 0), new Vector3(4, 4), new Vector3(0, 4) };
        guard.patrolPath = Path(corners);
        guard.searchPattern = Path(new Vector3(0, 1));
        guard.speed = 8f;
        // Editor mode is set; the log is later expected to hold a Gizmos line for the side from
        // corner 1 to corner 2.
        Application.isEditor = true;

        var reached = new List<int>();
        var facings = new HashSet<(int, int)>();
        for (int i = 0; i < 600; i++)
        {
            Play(1);
            var at = System.Array.FindIndex(corners, c => Vector3.Distance(c, guard.transform.position) < 0.001f);
            if (at >= 0 && (reached.Count == 0 || reached[^1] != at)) reached.Add(at);
            // Facing is read only on moving frames; each side of the square gives one unit
            // direction, and all four must appear.
            if (guard.animator.GetBool("Moving")) facings.Add((guard.animator.GetInteger("Horizontal"), guard.animator.GetInteger("Vertical")));
            // The visuals object must match the guard's position exactly on every frame.
            Assert.Equal(guard.transform.position, guard.guardVisuals.position);
        }

        Assert.Equal(new[] { 0, 1, 2, 3, 0, 1 }, reached.Take(6));
        Assert.Superset(new HashSet<(int, int)> { (1, 0), (0, 1), (-1, 0), (0, -1) }, facings);
        Assert.Equal(Guard.GuardState.Patrolling, guard.state);
        Assert.Contains("Gizmos.DrawLine (4.00, 0.00, 0.00) (4.00, 4.00, 0.00)", Log);
    }
}
