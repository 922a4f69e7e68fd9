/*
 * Checks the player controller and the camera orbit inside a real game start. Each test resets the
 * engine, starts a timed game, feeds timed stick input through Host.Run and reads back transforms,
 * animator parameters and recorded audio. Some tests set the camera's position, rotation or state
 * directly, then advance one frame for the controller to react.
 */
using System;
using UnityEngine;
using ThirdPersonCameraWithLockOn;
using Xunit;

public class PlayerTests
{
    readonly GameObject player;
    readonly PlayerController pc;
    readonly Animator anim;

    public PlayerTests()
    {
        Play.Reset();
        Play.StartGame();
        player = Play.Get("Player");
        pc = player.GetComponent<PlayerController>();
        anim = player.GetComponent<Animator>();
        // Lets the freshly built Main scene run 0.1 s before any test input.
        Host.Run("0.1");
    }

    /// <summary>
    /// Inclusive range check, for floats that frame timing keeps from being exact.
    /// </summary>
    static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
    /// <summary>
    /// The first active direction sprite, or null if none is active.
    /// </summary>
    GameObject Shown() => Array.Find(new[] { pc.front, pc.back, pc.left, pc.right }, o => o.activeSelf);

    [Fact]
    public void WalkMovesRelativeToTheCameraAndTurnsTheBodyOutsideFirstPerson()
    {
        // At the default 120 degrees per second, half stick for 1.5 s turns the camera 0.5 × 120 ×
        // 1.5 = 90 degrees, so forward input then moves along x.
        Host.Run("1.5 Horizontal2=0.5");
        var start = player.transform.position;
        Host.Run("1 Vertical=1");
        var moved = player.transform.position - start;
        Near(0.05f, moved.x, 0.002f);
        Near(0f, moved.z, 0.002f);
        // StopOK stays false while input is held; one idle frame turns it true with Direction_X
        // back at zero.
        Assert.False(pc.StopOK());
        Assert.True(player.transform.forward.x > 0.99f);
        Host.Run("0.02");
        Assert.True(pc.StopOK());
        Assert.Equal(0f, anim.parameters["Direction_X"]);
    }

    [Fact]
    public void RunMovesAtFiveRelativeToTheCameraAndTurnsTowardTheRun()
    {
        var start = player.transform.position;
        // Side 0.6 and forward 1 at run speed 5 give 3 along x and 5 along z, so the side input
        // scales the run and is not normalized with it.
        Host.Run("1 Vertical=1 Horizontal=0.6 Run=1");
        var moved = player.transform.position - start;
        Near(3f, moved.x, 0.05f);
        Near(5f, moved.z, 0.05f);
        Assert.True(pc.RunOK() && pc.InRunning());
        Near(0.6f, player.transform.forward.x / player.transform.forward.z);
    }

    [Fact]
    public void RunNeedsTheRunAxisAndForwardInputAboveHalf()
    {
        var start = player.transform.position;
        // Neither forward 0.4 with full Run nor forward 0.3 with half Run starts a run, and the
        // player does not move at all.
        Host.Run("0.5 Vertical=0.4 Run=1");
        Host.Run("0.5 Vertical=0.3 Run=0.5");
        Assert.False(pc.RunOK());
        Assert.Equal(start, player.transform.position);
        // Without Run, full forward walks: 0.5 s at 0.05 per second is 0.025.
        Host.Run("0.5 Vertical=1");
        Assert.False(pc.RunOK());
        Near(0.025f, player.transform.position.z - start.z, 0.002f);
        Host.Run("0.5 Vertical=0.6 Run=1");
        Assert.True(pc.RunOK());
    }

    [Fact]
    public void GravityDropsThePlayerToTheGroundWhereTheBodyTurnsKinematic()
    {
        var body = player.GetComponent<Rigidbody>();
        player.transform.position = new Vector3(0, 1, 0);
        Host.Run("0.02 Vertical=1");
        body.isKinematic = false;
        Host.Run("0.1");
        // The fall speeds up: 0.12 s of it take the player below 0.8.
        Assert.InRange(player.transform.position.y, 0.5f, 0.8f);
        Assert.False(body.isKinematic);
        // A second later the player rests exactly at y = 0 and the body is kinematic again.
        Host.Run("1");
        Assert.Equal(0f, player.transform.position.y);
        Assert.True(body.isKinematic);
    }

    [Fact]
    public void ThePlayAreaHoldsThePlayerWithinAThousand()
    {
        // Each axis is clamped on its own: 1500 to 1000 and -2000 to -1000.
        player.transform.position = new Vector3(1500, 0, -2000);
        Host.Run("0.02");
        Assert.Equal(new Vector3(1000, 0, -1000), player.transform.position);
    }

    [Fact]
    public void OneDirectionSpriteShowsFromTheLargerStickAxis()
    {
        // The larger absolute axis chooses the sprite and its sign the side: (0.4, -0.6) shows
        // Front, (-0.7, 0.6) shows Left, and no input shows Front.
        foreach (var (input, shown) in new[] { ("", "Front"), ("Horizontal=1", "Right"), ("Horizontal=-1", "Left"),
            ("Vertical=1", "Back"), ("Vertical=-1", "Front"), ("Horizontal=0.4 Vertical=-0.6", "Front"), ("Horizontal=-0.7 Vertical=0.6", "Left") })
        {
            Host.Run("0.02 " + input);
            Assert.Equal(shown, Shown().name);
            Assert.Single(new[] { pc.front, pc.back, pc.left, pc.right }, o => o.activeSelf);
        }
    }

    [Fact]
    public void TheCameraStateChoosesTheControllerAndFirstPersonTurnsAtOnce()
    {
        var cam = Camera.main.GetComponent<ThirdPersonCamera>();
        cam.camState = ThirdPersonCamera.CamStates.FirstPerson;
        Host.Run("0.02 Vertical=1 Horizontal=0.5");
        // First person uses animC1 and already faces the input after one 0.02 s frame: 0.5 side
        // over 1 forward.
        Assert.Same(pc.animC1, anim.runtimeAnimatorController);
        Near(0.5f, player.transform.forward.x / player.transform.forward.z);
        cam.camState = ThirdPersonCamera.CamStates.Follow;
        Host.Run("0.02");
        Assert.Same(pc.animC2, anim.runtimeAnimatorController);
    }

    [Fact]
    public void FootstepEventsPlayTheFootstepClip()
    {
        // Walking plays footsteps at a point with scale 0.7; running plays them through the
        // player's own AudioSource, whose volume reads 0.8.
        Host.Run("1 Vertical=0.5");
        Assert.Contains((pc.footSounds, 0.7f), AudioSource.playedAtPoint);
        Host.Run("1 Vertical=1 Run=1");
        var audio = player.GetComponent<AudioSource>();
        Assert.Contains((pc.footSounds, 0.7f), audio.played);
        Assert.Equal(0.8f, audio.volume);
    }

    [Fact]
    public void ZeroLevelsTheBodyAndClearsTheWalkValues()
    {
        player.transform.rotation = Quaternion.Euler(30, 45, 10);
        anim.SetFloat("Walk", 1f);
        anim.SetFloat("WalkB", 1f);
        // Zero keeps the 45 degree yaw, drops the pitch and roll, and resets Walk and WalkB.
        pc.Zero();
        var angles = player.transform.eulerAngles;
        Near(0f, angles.x);
        Near(45f, angles.y);
        Near(0f, angles.z);
        Assert.Equal(0f, anim.parameters["Walk"]);
        Assert.Equal(0f, anim.parameters["WalkB"]);
    }

    [Fact]
    public void CameraYTurnsTheBodyAboutYToFaceTheCamera()
    {
        var body = Play.Get("Body").transform;
        Near(-1f, body.forward.z);
        // A camera at (8, 4, 0) turns Body toward +x with no tilt; with the camera straight above,
        // Body keeps its last facing.
        Camera.main.transform.position = new Vector3(8, 4, 0);
        Host.Run("0.02");
        Near(1f, body.forward.x);
        Near(0f, body.forward.y);
        Camera.main.transform.position = new Vector3(0, 10, 0);
        Host.Run("0.02");
        Near(1f, body.forward.x);
    }
}

public class CameraRotateTests
{
    public CameraRotateTests() => Play.Reset();

    static Vector3 CameraAngles => Camera.main.transform.eulerAngles;

    [Fact]
    public void TheStickOrbitsTheCameraFromItsStartingAngles()
    {
        Play.StartGame();
        Camera.main.transform.rotation = Quaternion.Euler(30, 45, 0);
        Host.Run("0.02");
        Assert.InRange(CameraAngles.y, 44.9f, 45.1f);
        Host.Run("0.5 Horizontal2=1");
        // Full stick for 0.5 s adds 60 degrees, so the orbit runs at 120 degrees per second: 45 +
        // 60 = 105.
        Assert.InRange(CameraAngles.y, 104.5f, 105.5f);
        Host.Run("0.1 Vertical2=-1");
        // Vertical2 = -1 for 0.1 s raises pitch by 12 degrees, from 30 to 42.
        Assert.InRange(CameraAngles.x, 41.5f, 42.5f);
    }

    [Fact]
    public void PitchStaysWithinItsLimits()
    {
        Play.StartGame();
        Host.Run("1 Vertical2=-1");
        // Held long enough, pitch stops at 60 one way and at 20 the other.
        Assert.InRange(CameraAngles.x, 59.9f, 60.1f);
        Host.Run("1 Vertical2=1");
        Assert.InRange(CameraAngles.x, 19.9f, 20.1f);
    }

    [Fact]
    public void ASavedSpeedTimesTenSetsTheSpeedAndZeroOrNoneGives120()
    {
        // XSPEED times ten is the speed: 6 gives 60, while a saved 0 or no entry (saved -1 writes
        // nothing) gives 120.
        foreach (var (saved, speed) in new[] { (6, 60f), (0, 120f), (-1, 120f) })
        {
            Play.Reset();
            if (saved >= 0) PlayerPrefs.SetInt("XSPEED", saved);
            Play.StartGame();
            Host.Run("0.02");
            Assert.Equal(speed, Camera.main.GetComponent<CameraRotate>().rotateSpeed);
        }
    }
}
