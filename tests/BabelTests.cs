// Tests of game one's jobs (B1-B8) in the `babel` scene or a smaller one, then the rules they rest
// on: CleanMover's jump buffer and coyote time, air jumps and push sharing; the death
// bounce factor by repetition and the rotation cap by distance.
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

/// <summary>
/// Every test calls Host.Reset() first, then either builds the babel scene or builds a small scene
/// between Host.BeginScene() and Host.EndScene(). The helpers below look objects up afresh by name
/// on each read, so they always see the current scene.
/// </summary>
public class BabelTests
{
    /// <summary>
    /// FindObjectOfType finds a BabelScript in the current scene, and the other helpers reach down
    /// from it by child path; for example, Level("2") is World.Find("levelsFolder/2").
    /// </summary>
    static Transform World { get { return Object.FindObjectOfType<BabelScript>().transform; } }
    static Transform Player { get { return World.Find("player"); } }
    static PlayerAnimator Animator { get { return Player.GetComponent<PlayerAnimator>(); } }
    static Transform Level(string name) { return World.Find("levelsFolder/" + name); }
    static bool Playing(string name) { return MotherOfSounds.GetAudioSource(name).isPlaying; }
    /// <summary>
    /// The name of the sprite on the player's "graphic" child. The tests read it to tell poses
    /// apart, such as player3 after a jump and player0 to player2 while pushing.
    /// </summary>
    static string PlayerSprite { get { return Player.Find("graphic").GetComponent<SpriteRenderer>().sprite.name; } }

    /// <summary>The babel scene, past its opening, with the player at level 1's playerstart.</summary>
    static void Babel()
    {
        BabelScene.Build();
        // B1 finds the camera at (0, 0, -250) and the animator enabled after 1 + 70 frames, so 80
        // frames is past the opening.
        Host.Frames(80);
    }

    /// <summary>Runs frames until the world turns, and gives that first turn's rotation.</summary>
    static Quaternion FirstTurn()
    {
        Quaternion before = World.rotation;
        // This stops at the first frame in which the rotation changes, or after 10 frames. If
        // nothing turned, the result is the identity.
        for (int i = 0; i < 10 && World.rotation == before; i++) Host.Frame();
        // The turn made in that one frame, as rotation-after times inverse of rotation-before. The
        // tests read its x, y and z parts as the pitch, yaw and roll of that step.
        return World.rotation * Quaternion.Inverse(before);
    }

    /// <summary>
    /// The box is size wide and 16 high around its centre, so its foot is at y - 8. Mover(x, 8)
    /// therefore rests exactly on a Solid whose top is 0.
    /// </summary>
    static CleanMover Mover(float x, float y, int layer = 0, float size = 8)
    {
        var go = new GameObject("mover") { layer = layer };
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, 16);
        new GameObject("graphic").transform.SetParent(go.transform, false);
        return go.AddComponent<CleanMover>();
    }

    /// <summary>
    /// A layer-8 box whose upper edge is at top: its centre is at top - 8 and it is 16 high. For
    /// example, Solid(-50, 0, 0) is centred at (-25, -8) and is 50 wide.
    /// </summary>
    static GameObject Solid(float left, float right, float top)
    {
        var go = new GameObject("solid") { layer = 8 };
        go.transform.position = new Vector3((left + right) / 2, top - 8, 0);
        go.AddComponent<BoxCollider2D>().size = new Vector2(right - left, 16);
        return go;
    }

    [Fact]
    public void B1_OpensOnStartingLevelWinsToTheNextAndRepeatsTheLast()
    {
        Host.Reset();
        BabelScene.Build();
        Host.Frame();
        // Right after building, the camera is at x 10000, the same place B5 finds it partway into
        // a win, and only level 1 is active.
        Assert.Equal(10000, Camera.main.transform.position.x);
        Assert.True(Level("1").gameObject.activeSelf);
        Assert.False(Level("2").gameObject.activeSelf);
        // (-24, 8) is level 1's playerstart spot, the same point the fall test expects after a
        // respawn.
        Near(new Vector3(-24, 8, 0), Player.position);
        Host.Frames(70);
        Near(new Vector3(0, 0, -250), Camera.main.transform.position);
        Assert.True(Animator.enabled);
        AudioSource ambience = MotherOfSounds.SoundmakerGetAudioSource("ambience", "layerspeaker#7");
        Near(new Vector3(0, 0, -200), ambience.transform.position);

        // Level 2 without a playerstart or an itemstar: the default home, the ambience off.
        Object.DestroyImmediate(Level("2").Find("playerstart").gameObject);
        Object.DestroyImmediate(Level("2").Find("itemstar").gameObject);
        // ClaimVictory starts a win; within 100 frames level 1 is off, level 2 is on and the
        // player is placed.
        Animator.ClaimVictory();
        Host.Frames(100);
        Assert.False(Level("1").gameObject.activeSelf);
        Assert.True(Level("2").gameObject.activeSelf);
        // (0, 12) is where the player goes when the level has no playerstart, unlike level 1's
        // (-24, 8).
        Near(new Vector3(0, 12, 0), Player.position);
        Assert.False(ambience.enabled);
        // The second win is claimed only after the animator is enabled again.
        Host.Frames(60);
        Assert.True(Animator.enabled);
        // A win on the last level keeps level 2 active and puts the player back at (0, 12), so the
        // last level repeats instead of going back to level 1.
        Animator.ClaimVictory();
        Host.Frames(100);
        Assert.False(Level("1").gameObject.activeSelf);
        Assert.True(Level("2").gameObject.activeSelf);
        Near(new Vector3(0, 12, 0), Player.position);
    }

    [Fact]
    public void B2_AxisKeysAndDragsTurnTheWorldDampedWithClicks()
    {
        Host.Reset();
        Babel();
        Host.PressKey(KeyCode.I);
        Quaternion pitch = FirstTurn();
        Host.Frames(3);
        Host.ReleaseKey(KeyCode.I);
        Assert.True(pitch.x < 0 && pitch.y == 0 && pitch.z == 0);
        Host.Frames(60);
        // Sixty frames after release, the world sits more than 8 degrees from rest and click3 is
        // playing. Thirty frames later the rotation has not changed.
        Assert.True(Quaternion.Angle(World.rotation, Quaternion.identity) > 8);
        Assert.True(Playing("click3"));
        Quaternion settled = World.rotation;
        Host.Frames(30);
        Assert.True(World.rotation == settled);

        Host.MoveMouse(new Vector3(640, 360));
        // One frame passes with the left button down and the mouse still before the move, so the
        // drag starts from the pressed point.
        Host.PressMouse(0);
        Host.Frame();
        Host.MoveMouse(new Vector3(652, 360));
        Quaternion yaw = FirstTurn();
        Host.ReleaseMouse(0);
        // A 12-pixel drag to the right yaws the world: y must exceed five times the other two
        // parts together.
        Assert.True(yaw.y > 5 * (Mathf.Abs(yaw.x) + Mathf.Abs(yaw.z)));
        Host.Frames(90);

        Host.MoveMouse(new Vector3(1000, 360));
        Host.PressMouse(1);
        Host.Frame();
        Host.MoveMouse(new Vector3(1000, 420));
        Quaternion roll = FirstTurn();
        Host.ReleaseMouse(1);
        // A 60-pixel downward drag with the right button rolls the world, with z dominating in the
        // same way.
        Assert.True(roll.z > 5 * (Mathf.Abs(roll.x) + Mathf.Abs(roll.y)));
    }

    [Fact]
    public void B3_PlayerJumpsLandsWalksUpTheStepAndPushesTheCrate()
    {
        Host.Reset();
        Babel();
        // After 8 frames of D a footstep is playing, and 20 frames later the player stands exactly
        // at x -7, having started at -24.
        Hold(KeyCode.D, 8);
        Assert.True(Playing("footstep/footstep1") || Playing("footstep/footstep2"));
        Host.Frames(20);
        Assert.Equal(-7, Player.position.x);
        // One frame of W jumps. Within 20 frames y is above 30 with pose player3, and 60 more
        // frames bring it back to the floor at y 8 with the landing sound.
        Hold(KeyCode.W, 1);
        Host.Frames(20);
        Assert.True(Player.position.y > 30);
        Assert.True(Playing("jumping"));
        Assert.Equal("player3", PlayerSprite);
        Host.Frames(60);
        Assert.Equal(8, Player.position.y);
        Assert.True(Playing("landing"));

        Transform crate = Level("1").Find("crate");
        // Holding D for 40 more frames climbs the one-unit step to y 9 and pushes the crate past x
        // 52.
        Hold(KeyCode.D, 40);
        Assert.Equal(9, Player.position.y);
        Assert.True(crate.position.x > 52);
        Assert.Contains(PlayerSprite, new[] { "player0", "player1", "player2" });
    }

    [Fact]
    public void B4_KillBlockAndCrushKillUntilClear_ATooFastFallWaitsForAKeyAfter2_1s()
    {
        Host.Reset();
        Babel();
        Vector3 home = Player.position;
        // Each block is moved onto the player's home spot to kill, then moved back. The expected
        // death pose follows the block's layer: player4 for layer 8, player3 otherwise.
        foreach (Transform block in new[] { Level("1").Find("killblock"), Level("1").Find("block") })
        {
            Vector3 away = block.position;
            block.position = home;
            Host.Frames(2);
            Assert.True(Animator.IsDead());
            Assert.True(Playing("cant/cant1") || Playing("cant/cant2"));
            Assert.Equal(block.gameObject.layer == 8 ? "player4" : "player3", PlayerSprite);
            block.position = away;
            Host.Frames(2);
            // Two frames after the block leaves, the player is alive again.
            Assert.False(Animator.IsDead());
        }

        // Dropping from y 400 makes the fall too fast within 100 frames and shows the graphic
        // upside down (scale y -1). The player is dead 20 frames later.
        Player.position = new Vector3(-24, 400, 0);
        Host.Frames(100);
        Assert.True(Animator.IsFallingTooFast());
        Assert.Equal(-1, Player.Find("graphic").localScale.y);
        Host.Frames(20);
        Assert.True(Animator.IsDead());
        while (Animator.HasBeenDeadFor() < 1.5f) Host.Frame();
        Assert.Equal(200 / 3f, Camera.main.orthographicSize, 3);
        Assert.True(Playing("dead1"));
        Hold(KeyCode.Space, 1);
        Assert.True(Animator.IsDead());
        while (Animator.HasBeenDeadFor() < 2.2f) Host.Frame();
        Assert.Equal(200 / 9f, Camera.main.orthographicSize, 3);
        Assert.True(Playing("dead2"));
        Hold(KeyCode.Space, 1);
        Assert.False(Animator.IsDead());
        Near(home, Player.position);
    }

    [Fact]
    public void B4_FallingBelowTheScreenEasesTheWorldHomeAndRespawns()
    {
        Host.Reset();
        Babel();
        // The world is yawed 30 degrees first, so its easing back home can be measured.
        World.rotation = Quaternion.Euler(0, 30, 0);
        // At y -300 the player is below the screen; one frame later the animator is off and
        // fall2death plays.
        Player.position = new Vector3(0, -300, 0);
        Host.Frame();
        Assert.False(Animator.enabled);
        Assert.True(Playing("fall2death"));
        Host.Frames(20);
        float angle = Quaternion.Angle(World.rotation, Quaternion.identity);
        // A strict angle between 1 and 29 degrees after 20 frames shows a gradual return rather
        // than a snap. By 60 frames the rotation is exactly the identity.
        Assert.True(angle > 1 && angle < 29);
        Host.Frames(40);
        Assert.True(World.rotation == Quaternion.identity);
        Assert.True(Animator.enabled);
        Near(new Vector3(-24, 8, 0), Player.position);
    }

    [Fact]
    public void B4_RespawnKeepsARotatedPlayerstartsLocalSpot()
    {
        Host.Reset();
        BabelScene.Build();
        Level("1").Find("playerstart").localRotation = Quaternion.Euler(0, 0, 90);
        Host.Frames(80);
        Player.position = new Vector3(0, -300, 0);
        Host.Frame();
        // Back at the playerstart's local (-24, 8) turned a quarter, falling from (-8, -24).
        Assert.True(Animator.enabled);
        // Turning (x, y) by 90 degrees about z gives (-y, x), so (-24, 8) becomes (-8, -24). Only
        // x is checked, because y moves as the player falls.
        Assert.Equal(-8, Player.position.x, 3);
    }

    [Fact]
    public void B5_StarLightsOnlyFacingTheCameraAndWinsOnTouch()
    {
        Host.Reset();
        Babel();
        var star = Level("1").Find("itemstar").GetComponent<StarScript>();
        Assert.True(star.GetCanCollect());
        // Facing the camera, the star's sprite has a red channel of 1.5, above the usual 0 to 1
        // range.
        Assert.Equal(1.5f, star.spriterObjects[0].GetComponent<SpriteRenderer>().material.color.r, 3);
        // A 30-degree yaw makes the star uncollectable, turns its collider off and plays
        // vanishLight. Turning back plays appearLight.
        World.rotation = Quaternion.Euler(0, 30, 0);
        Host.Frame();
        Assert.False(star.GetCanCollect());
        Assert.False(star.GetComponent<Collider2D>().enabled);
        Assert.True(Playing("vanishLight"));
        World.rotation = Quaternion.identity;
        Host.Frame();
        Assert.True(star.GetCanCollect());
        Assert.True(Playing("appearLight"));

        // A single jump from the start spot reaches the star within 30 frames.
        Hold(KeyCode.W, 1);
        Host.Frames(30);
        Assert.True(Playing("victory"));
        Assert.False(Animator.enabled);
        Host.Frames(50);
        // Fifty frames into the win, the camera is away at x 10000 and the world is turned. Forty
        // more frames bring level 2 up.
        Assert.Equal(10000, Camera.main.transform.position.x);
        Assert.True(World.rotation != Quaternion.identity);
        Host.Frames(40);
        Assert.True(Level("2").gameObject.activeSelf);
    }

    [Fact]
    public void B6_BlocksFaceTheCameraShrinkFarAwayMatchRotationsAndSnapInEditMode()
    {
        Host.Reset();
        Host.BeginScene();
        var sprites = new[] { Sprite.Create("a", new Rect(0, 0, 16, 16), 1), Sprite.Create("b", new Rect(0, 0, 16, 16), 1) };
        // The child names "graphic" and "back" are the ones the assertions below look up.
        BlockScript Block(float x)
        {
            var go = new GameObject("block") { layer = 8 };
            go.transform.position = new Vector3(x, 0, 0);
            go.AddComponent<BoxCollider2D>();
            new GameObject("graphic").AddComponent<SpriteRenderer>().transform.SetParent(go.transform, false);
            new GameObject("back").AddComponent<SpriteRenderer>().transform.SetParent(go.transform, false);
            go.AddComponent<CullFlipper>();
            var block = go.AddComponent<BlockScript>();
            block.sprites = sprites;
            return block;
        }
        BlockScript near = Block(0), far = Block(130);
        var match = new GameObject("match").AddComponent<RotateMatch>();
        match.rotateMatchTarget = near.gameObject;
        var grid = new GameObject("grid").AddComponent<SuperBasicBlockScript>();
        grid.transform.position = new Vector3(5, 7, 1);
        grid.transform.rotation = Quaternion.Euler(0, 0, 30);
        grid.lockedRotation = true;
        Host.EndScene();

        near.OnCreate();
        Assert.Contains(near.transform.Find("graphic").GetComponent<SpriteRenderer>().sprite, sprites);
        // Turned 180 degrees about y, near shows its back: its collider is off, graphic hidden and
        // back shown. ToString gives its position (0,0,0) and its euler angles (0,180,0), joined
        // by a semicolon.
        near.transform.rotation = Quaternion.Euler(0, 180, 0);
        Host.Frames(30);
        Assert.False(near.GetComponent<Collider2D>().enabled);
        Assert.False(near.transform.Find("graphic").gameObject.activeSelf);
        Assert.True(near.transform.Find("back").gameObject.activeSelf);
        Assert.Equal("0,0,0;0,180,0", near.ToString());
        Assert.True(match.transform.rotation == near.transform.rotation);
        // far, at x 130, is scaled to about 0.5 and gives an empty ToString. After 61 frames in
        // all it is inactive.
        Assert.Equal(0.5f, far.transform.localScale.x, 1);
        Assert.Equal("", far.ToString());
        Host.Frames(31);
        Assert.False(far.gameObject.activeSelf);

        // In play mode the locked grid's rotation goes back to the identity while its position (5,
        // 7, 1) stays. One edit-mode frame then moves it to (4, 8, 0).
        Assert.True(grid.transform.rotation == Quaternion.identity);
        Near(new Vector3(5, 7, 1), grid.transform.position);
        Host.SetPlaying(false);
        Host.Frame();
        Near(new Vector3(4, 8, 0), grid.transform.position);
        Assert.True(near.transform.Find("back").gameObject.activeSelf);
    }

    [Fact]
    public void B7_SoundHubPlaysStopsSilencesAndFadesToEachCeiling()
    {
        Host.Reset();
        Host.BeginScene();
        var mother = new GameObject("sounds").AddComponent<MotherOfSounds>().transform;
        var maker = new GameObject("amb").AddComponent<SoundmakerScript>().transform;
        maker.SetParent(mother, false);
        // loud and soft sit under the soundmaker amb, and click sits directly under the hub.
        AudioSource[] sources = new[] { "loud", "soft", "click" }.Select(name =>
        {
            var source = new GameObject(name).AddComponent<AudioSource>();
            source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            source.transform.SetParent(name == "click" ? mother : maker, false);
            return source;
        }).ToArray();
        // soft's 0.5 is the ceiling its fades stop at; loud keeps the default of 1, which is
        // asserted later.
        sources[1].volume = 0.5f;
        Host.EndScene();

        MotherOfSounds.PlayAudioSource("click");
        // A name with no source must not throw.
        MotherOfSounds.PlayAudioSource("missing");
        Assert.True(MotherOfSounds.GetAudioSource("click").isPlaying);
        MotherOfSounds.PlaySoundmaker("amb");
        // PlaySoundmaker starts exactly one of amb's two sources, which the exclusive-or checks.
        Assert.True(sources[0].isPlaying ^ sources[1].isPlaying);
        MotherOfSounds.SoundmakerPlayAll("amb");
        Assert.True(sources[0].isPlaying && sources[1].isPlaying);
        MotherOfSounds.SoundmakerSilenceAll("amb");
        Assert.Equal(0, sources[1].volume);
        MotherOfSounds.SoundmakerFadeInAll("amb");
        Host.Frames(60);
        // After 60 frames of fading in from silence, each source is at a quarter of its ceiling:
        // 0.25 of 1 and 0.125 of 0.5. After 200 more frames each is at its full ceiling.
        Assert.Equal(0.25f, sources[0].volume, 2);
        Assert.Equal(0.125f, sources[1].volume, 2);
        Host.Frames(200);
        Assert.Equal(1, sources[0].volume);
        Assert.Equal(0.5f, MotherOfSounds.SoundmakerGetAudioSource("amb", "soft").volume);
        MotherOfSounds.SoundmakerFadeOutAll("amb");
        Host.Frames(250);
        // After 250 frames of fading out, loud is at 0; StopAll then stops both sources.
        Assert.Equal(0, sources[0].volume);
        MotherOfSounds.SoundmakerStopAll("amb");
        Assert.False(sources[0].isPlaying || sources[1].isPlaying);
    }

    [Fact]
    public void B8_MouseLookTurnsWithTheMousePitchClampedInItsThreeModes()
    {
        Host.Reset();
        Host.BeginScene();
        // One MouseLook per axes mode. Only the first gets a Rigidbody, whose freezeRotation is
        // set after one frame.
        MouseLook[] looks = new[] { MouseLook.RotationAxes.MouseXAndY, MouseLook.RotationAxes.MouseX, MouseLook.RotationAxes.MouseY }
            .Select(axes => { var look = new GameObject("look").AddComponent<MouseLook>(); look.axes = axes; return look; }).ToArray();
        var body = looks[0].gameObject.AddComponent<Rigidbody>();
        Host.EndScene();
        Host.Frame();
        Assert.True(body.freezeRotation);
        Host.MoveMouse(new Vector3(10, 100));
        Host.Frame();
        // The mouse at (10, 100) gives yaw 15 and pitch 300, that is -60 degrees. X-and-Y takes
        // both, X only the yaw and Y only the pitch.
        Near(new Vector3(300, 15, 0), looks[0].transform.eulerAngles);
        Near(new Vector3(0, 15, 0), looks[1].transform.eulerAngles);
        Near(new Vector3(300, 0, 0), looks[2].transform.eulerAngles);
    }

    [Fact]
    public void CleanMover_JumpIsBufferedAndAllowedJustAfterLeavingTheFloor()
    {
        Host.Reset();
        Host.BeginScene();
        Solid(-50, 0, 0);
        // near's foot is at y 1, one unit above the floor; high's foot is at y 22.
        CleanMover near = Mover(-40, 9), high = Mover(-10, 30);
        // The ledge under early and late is removed after 5 frames, leaving both in the air.
        GameObject ledge = Solid(20, 60, 0);
        CleanMover early = Mover(30, 8), late = Mover(50, 8);
        Host.EndScene();
        // Both press jump before landing. Near, one unit up, still jumps and is above y 20 later;
        // high, 22 units up, ends at rest on the floor at y 8.
        near.SendInputJump(true);
        high.SendInputJump(true);
        Host.Frames(5);
        ledge.SetActive(false);
        Host.Frames(3);
        // early presses 3 frames after the ledge goes and rises; late presses 15 frames after and
        // keeps falling.
        early.SendInputJump(true);
        Host.Frames(12);
        late.SendInputJump(true);
        Host.Frames(2);
        Assert.True(early.GetVelocityY() > 0);
        Assert.True(late.GetVelocityY() < 0);
        Host.Frames(20);
        Assert.True(near.transform.position.y > 20);
        Assert.Equal(8, high.transform.position.y);
    }

    [Fact]
    public void CleanMover_AirJumpsReplaceOrAddToTheJumpSpeedUntilSpent()
    {
        Host.Reset();
        Host.BeginScene();
        Solid(-50, 50, 0);
        CleanMover replace = Mover(-20, 8), add = Mover(20, 8);
        // Both movers get one air jump, and only add has airJumpsAreRelative set.
        replace.airJumps = add.airJumps = 1;
        add.airJumpsAreRelative = true;
        Host.EndScene();
        Host.Frames(3);
        replace.SendInputJump(true);
        add.SendInputJump(true);
        Host.Frames(30);
        replace.SendInputJump(true);
        add.SendInputJump(true);
        Host.Frames(2);
        Assert.True(replace.GetVelocityY() > 0);
        // Two frames after the air jump, add is exactly 4 faster upward than replace.
        Assert.Equal(4, add.GetVelocityY() - replace.GetVelocityY(), 3);
        Host.Frames(28);
        // The one air jump is spent, so a third press leaves replace falling.
        replace.SendInputJump(true);
        Host.Frames(2);
        Assert.True(replace.GetVelocityY() < 0);
    }

    [Fact]
    public void CleanMover_PushSharesVelocityByMassOncePerStep()
    {
        Host.Reset();
        Host.BeginScene();
        Solid(-50, 50, 0);
        // pusher (centre 0, width 8) has its right edge at 4, and crate (centre 12, width 16) has
        // its left edge at 4, so they touch.
        CleanMover pusher = Mover(0, 8), crate = Mover(12, 8, 8, 16);
        crate.pushMass = 2;
        Host.EndScene();
        Host.Frame();
        pusher.SetVelocityX(4);
        Assert.True(pusher.TestCollisionRight(1));
        pusher.TestCollisionRight(1);
        // With pushMass 2, the crate gets 2 from pusher's 4. The second TestCollisionRight call in
        // the same step does not add more.
        Assert.Equal(2, crate.GetVelocityX());
    }

    [Fact]
    public void BabelScript_DeathBounceFactorShrinksWithRepeatedDeaths()
    {
        Host.Reset();
        Babel();
        var babel = World.GetComponent<BabelScript>();
        babel.rotationDamping = babel.rotationDampingAfterDeath = 1;
        Transform kill = Level("1").Find("killblock");
        Vector3 away = kill.position;
        Hold(KeyCode.L, 2);
        // The yaw of the first step while L is held is the base the first death is compared with.
        float step = FirstTurn().y;
        // Each death turns the previous step by the listed factor, rising by 0.25 per death from
        // -1.75 until it holds at -0.5.
        foreach (float factor in new[] { -1.75f, -1.5f, -1.25f, -1, -0.75f, -0.5f, -0.5f })
        {
            kill.position = Player.position;
            float bounced = FirstTurn().y;
            Assert.Equal(factor, bounced / step, 2);
            // The next factor is measured against this bounced step, not against the first one.
            step = bounced;
            kill.position = away;
            Host.Frames(2);
        }
    }

    [Fact]
    public void BabelScript_RotationCapFallsWithThePlayersDistance()
    {
        Host.Reset();
        Babel();
        // The player is placed 150 along x at height 8 before a drag of 200 pixels each way.
        Player.position = new Vector3(-150, 8, 0);
        Host.MoveMouse(new Vector3(640, 360));
        Host.PressMouse(0);
        Host.Frame();
        Host.MoveMouse(new Vector3(840, 560));
        Vector3 turn = FirstTurn().eulerAngles;
        // Pitch is capped by the player's height (8), yaw by its distance along x (150: half).
        Assert.Equal(360 - 1.2f * 15 * 150 / 158, turn.x, 2);
        Assert.Equal(1.2f * 15 / 2, turn.y, 2);
    }
}
