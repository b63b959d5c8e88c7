// Tests of the camera rig and the framework managers (C1, C2, F1-F8) in the `degrees` scene or a
// smaller one, then the rules they rest on: HQ's easing steps reaching the target exactly,
// MathEasing's curves, Mod of negatives, the camera's weighted average, smack phases returning to
// rest, and control lookup by name.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

public class FrameworkTests
{
    /// <summary>
    /// GameObject.Find returns null for a missing name, so a renamed scene object makes the calling
    /// test fail with an exception rather than pass on a null component.
    /// </summary>
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
    static string Names(Transform parent) { return string.Join(", ", parent.Cast<Transform>().Select(t => t.name)); }

    /// <summary>The degrees scene, loaded, and the camera settled from the shake that ends loading.</summary>
    static void Degrees()
    {
        // Building the scene and running 300 frames together give the full degrees scene. At the
        // host's 1/60 s step that is five seconds, enough for the loading shake to die out before
        // a test reads the camera.
        DegreesScene.Build();
        Host.Frames(300);
    }


    /// <summary>A camera rig of its own: a MainCamera CameraController over an orthographic camera, at rest at the origin.</summary>
    static CameraController Rig(float yaw = 0)
    {
        Host.BeginScene();
        var rig = new GameObject("Camera").AddComponent<CameraController>();
        rig.tag = "MainCamera";
        // The follow offset is applied in the rig's facing, so Rig(90) turns an offset of (0, 0,
        // -5) into (-5, 0, 0).
        rig.transform.rotation = Quaternion.Euler(0, yaw, 0);
        var cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.orthographic = true;
        // Size 100 is the rest zoom that the smack test expects the camera to come back to
        // exactly.
        cam.orthographicSize = 100;
        // Passing false keeps the child at the rig's origin with no local rotation, so the roll
        // the tests read from localEulerAngles.z belongs to this child alone.
        cam.transform.SetParent(rig.transform, false);
        Host.EndScene();
        return rig;
    }

    /// <summary>
    /// A bare object with no components at the given position, used as a follow target or as the
    /// host for a node.
    /// </summary>
    static GameObject Target(string name, float x, float y, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    [Fact]
    public void C1_CameraFollowsTheWorldRollsShakesAndSmacksBackToRest()
    {
        Host.Reset();
        Degrees();
        var cam = HQ.camController;
        // This is where the degrees camera settles, and every later step of this test is checked
        // against it.
        var rest = new Vector3(0, 0, -250);
        Assert.Equal(new[] { "World" }, cam.followTargets.Select(t => t.name));
        Near(rest, cam.transform.position);

        cam.targetRoll = 30;
        Host.Frames(60);
        // Sixty frames, one second, are enough for the roll to reach 30 to two decimals.
        Assert.Equal(30, cam.cam.transform.localEulerAngles.z, 2);

        cam.ShakeCamera(new Vector2(5, 5), 2, 3);
        Host.Frame();
        Assert.NotEqual(rest, cam.transform.position);
        // Adding nothing keeps the shake going, under a slower temporary recovery.
        cam.ShakeCamera(Vector2.zero, 0, 0, 1, 1, CameraController.ShakeTypes.Add);
        Host.Frames(10);
        Assert.Equal(1, cam.tempMultiplierShakeRecover);
        // Replaced by no shake: it stops, and the recovery goes back to the default.
        cam.ShakeCamera(Vector2.zero, 0, 0, 1, 1, CameraController.ShakeTypes.Replace);
        Host.Frame();
        Assert.Equal(-1, cam.tempMultiplierShakeRecover);
        Host.Frames(60);
        Near(rest, cam.transform.position);

        // A smack pushes the rig more than 3 units along x within five frames and is gone within
        // 90 more. The roll set earlier is still 30 afterwards, so the smack leaves targetRoll
        // alone.
        cam.SmackCamera(new Vector2(10, 0), 0, 0);
        Host.Frames(5);
        Assert.True(cam.transform.position.x > 3, Program.V(cam.transform.position));
        Host.Frames(90);
        Near(rest, cam.transform.position);
        Assert.Equal(30, cam.cam.transform.localEulerAngles.z, 1);
    }

    [Fact]
    public void C2_NodesMoveAndZoomTheCameraAndTheInfluencerJoinsItsTargets()
    {
        Host.Reset();
        Degrees();
        var cam = HQ.camController;
        var node = Find<CameraNode>("Camera Node");
        node.adjustCameraFollow = CameraNode.AdjustCamFollow.Force_Notfollowing;
        node.changeZoomEasing = TargetsNode.ChangeEasing.Change_To;
        node.easeMultiplierZoom = 9;
        // Activated with true, the node applies everything at once. With no frame run, the
        // position, the field of view 100 and the easing multiplier 9 are already in place and
        // following is off.
        node.Activate(true);
        Assert.Equal(new Vector3(0, 20, -250), cam.transform.position);
        Assert.Equal(100, cam.cam.fieldOfView);
        Assert.False(cam.following);
        Assert.Equal(9, cam.easeMultiplierZoom);

        // Eased: the zoom is only aimed at, following takes the camera back, the easing is reset.
        node.changeZoomEasing = TargetsNode.ChangeEasing.Reset_To_Original;
        node.adjustCameraFollow = CameraNode.AdjustCamFollow.Force_Following;
        node.Activate();
        Assert.True(cam.following);
        Assert.Equal(100, cam.targetZoom);
        // 5 is the multiplier that Reset_To_Original brings back, replacing the 9 set by the first
        // activation.
        Assert.Equal(5, cam.easeMultiplierZoom);
        Host.Frames(120);
        Near(new Vector3(0, 0, -250), cam.transform.position);

        var influencer = Find<CameraInfluencer>("Camera Influencer");
        influencer.active = true;
        var influencerNode = Find<CameraInfluencerNode>("Camera Influencer Node");
        influencerNode.changeBonusWeight = TargetsNode.ChangeEasing.Change_To;
        influencerNode.bonusWeight = 2;
        influencerNode.Activate();
        // 150 frames give the bonus weight and the influencer's position time to settle before the
        // weighted average is checked.
        Host.Frames(150);
        Assert.Equal(2, cam.bonusWeight);
        Assert.Equal(new[] { "World", "Camera Influencer" }, cam.followTargets.Select(t => t.name));
        Near(new Vector3(30, 20, 0), influencer.transform.position);
        // Weights 1 + 2 and 1 + 2 * 0.969 (ExpoEaseIn from 1 to 0 at 1 of 2): (30, 20) * 2.938 / 5.938.
        Near(new Vector3(14.843f, 9.895f, -250), cam.transform.position);

        influencer.active = false;
        Host.Frame();
        // One frame after the influencer is switched off, it is out of the camera's targets again.
        Assert.Equal(new[] { "World" }, cam.followTargets.Select(t => t.name));

        // Woken before the rig, the node before the influencer: they still find it and each other.
        Host.Reset();
        Host.BeginScene();
        influencerNode = Target("Node", 30, 20).AddComponent<CameraInfluencerNode>();
        // The node's object also gets a TargetsNode beside the influencer node.
        influencerNode.gameObject.AddComponent<TargetsNode>();
        influencer = Target("Influencer", 0, 0).AddComponent<CameraInfluencer>();
        influencer.tag = "MainCamera";
        // The rig is built after the node and the influencer, so it wakes last.
        cam = Rig();
        Host.Frame();
        influencerNode.Activate();
        Assert.Equal(new[] { "Influencer" }, cam.followTargets.Select(t => t.name));
        Assert.Equal(new Vector3(30, 20, 0), influencer.targetsControl.targetPosition);
        // (30, 20, 0) is the node's own position from Target. It reaches both the influencer's
        // targets control and the camera.
        Assert.Equal(new Vector3(30, 20, 0), cam.targetPosition);
    }

    [Fact]
    public void F1_DefaultControlsAnswerTheirKeys()
    {
        Host.Reset();
        Degrees();
        var up = HQ.controls.playerUp;
        // The default up control answers both W and the up arrow.
        Assert.Equal(new[] { KeyCode.W, KeyCode.UpArrow }, up.inputs);
        Host.PressKey(KeyCode.UpArrow);
        Assert.True(up.IsDown());
        Host.Frame();
        // IsDown is true only on the frame of the press. One frame later the key counts as held,
        // and the axis reads 1 until release.
        Assert.False(up.IsDown());
        Assert.True(up.IsHeld());
        Assert.Equal(1, up.GetAxis());
        Host.ReleaseKey(KeyCode.UpArrow);
        // The axis drops to 0 as soon as the key is released, with no frame in between.
        Assert.Equal(0, up.GetAxis());

        // The world keys turn the world through their axes.
        Host.PressKey(KeyCode.L);
        Host.Frames(10);
        Host.ReleaseKey(KeyCode.L);
        // The check only asks that the world's y angle differ from 90 at one decimal after L is
        // held for ten frames.
        Assert.NotEqual(90, DegreesWorldRotator.ins.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void F2_ManagersCloneByTypeAndNameFadeAndSleep()
    {
        Host.Reset();
        Degrees();
        var main = GameObject.Find("Main").transform;
        // The fade camera is cloned under Main, keeping Unity's "(Clone)" suffix.
        Assert.NotNull(main.Find("Fade Camera(Clone)"));

        // Objects made by type and name come back with the name alone, without the clone suffix.
        Assert.Equal("SoundEmpty", HQ.gen.GenPreCre("Misc", "SoundEmpty", Vector3.one, main, true).name);
        var popup = HQ.gen.GenUI(HQ.Preloads.Game.transform.Find("UI/Popup").gameObject, new Vector2(3, 4), main);
        Assert.Equal(new Vector2(3, 4), ((RectTransform)popup.transform).anchoredPosition);
        Assert.True(popup.activeSelf);
        var effects = GameObject.Find("Effects").transform;
        // Misc effects are parented under the scene's Effects object.
        Assert.Same(effects, HQ.effects.GenMiscEffect("Sparkle", Vector3.one).transform.parent);
        Assert.Equal("hi", HQ.effects.GenTextEffect("Popup Text", "hi", Vector3.zero).text);
        // Misc is a type GenPreCre accepts, but the world-effect lookup does not find it. The
        // error is logged and the call then throws NullReferenceException instead of returning
        // null.
        Assert.Contains("Error: No PreCreType found called Misc", Logged(() =>
            Assert.Throws<NullReferenceException>(() => HQ.effects.GenWorldEffect("Misc", "SoundEmpty", Vector3.zero))));

        // A fade in from (0, 1, -3) over 0.5 s, then 0.2 s held, then gone.
        var fade = HQ.effects.GenFade(FadeScript.Type.FadeIn, 0.5f, 0.2f, HQ.MathEasing.types.Linear);
        var material = fade.GetComponent<Renderer>().material;
        Assert.Same(HQ.effects.fadeCamera.transform, fade.transform.parent);
        Host.Frame();
        // On the first frame the shader value is -3, the start of the fade.
        Assert.Equal(-3, material.GetFloat("_Value"));
        Host.Frames(15);
        // Fifteen frames are 0.25 s, half of the 0.5 s linear fade, so the value is halfway from
        // -3 to 0: -1.5.
        Assert.Equal(-1.5f, material.GetFloat("_Value"), 3);
        Host.Frames(20);
        // 36 frames in all is 0.6 s, past the fade's end and 0.1 s into the 0.2 s hold.
        Assert.Equal(0, material.GetFloat("_Value"));
        // Unity's bool conversion of an object is false once it is destroyed, which is how these
        // two asserts tell whether the fade still exists.
        Assert.True(fade);
        Host.Frames(12);
        // Twelve more frames reach 0.8 s, past the 0.7 s of fade plus hold, and the fade has
        // removed itself.
        Assert.False(fade);

        // 0.1 s of real time, six frames, while the game's time stands still.
        float time = Time.time;
        HQ.effects.Sleep(0.1f);
        Host.Frames(6);
        Assert.Equal(time, Time.time);
        // realDeltaTime keeps the host's real 1/60 s step while game time is held.
        Assert.Equal(1f / 60, HQ.managerDefault.realDeltaTime, 4);
        Host.Frames(2);
        Assert.True(Time.time > time);
    }

    [Fact]
    public void F3_OneShotsGoAfterPlayingAndMusicFadesCancelEachOther()
    {
        Host.Reset();
        Degrees();
        var sound = HQ.sound.transform;
        // 4410 samples at 44100 Hz last 0.1 s. The source is created as a child named after the
        // clip plus " SFX".
        HQ.sound.OneShot(AudioClip.Create("boom", 4410, 1, 44100, false), 0.5f);
        var source = sound.Find("boom SFX").GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal(0.5f, source.volume);
        Host.Frames(10);
        // Ten frames, about 0.167 s, outlast the 0.1 s clip, so the one-shot's object is gone.
        Assert.Null(sound.Find("boom SFX"));

        // 441000 samples at 44100 Hz make a ten-second song.
        var song = new ManagerSound.AudioStruct(AudioClip.Create("song", 441000, 1, 44100, false));
        HQ.sound.FadeIn(song, false, 0.5f);
        // The fade creates a looping source named after the clip under the sound manager and
        // stores it in the song struct.
        Assert.Same(sound.Find("song Source").GetComponent<AudioSource>(), song.source);
        Assert.True(song.source.loop);
        Host.Frames(15);
        // Fifteen frames, 0.25 s, are enough for the volume to reach 0.5 to two decimals.
        Assert.Equal(0.5f, song.source.volume, 2);
        HQ.sound.FadeOut(song, true, 0.5f);
        Host.Frames(5);
        // Starting the fade out clears the fade in, so the two fades do not fight over the volume.
        Assert.False(song.isFadingIn);
        Assert.True(song.source.volume < 0.5f);
        Host.Frames(30);
        // After 35 frames of fading out, the source has been destroyed, and Unity's equality
        // reports it as null.
        Assert.True(song.source == null);
        Assert.False(song.isFadingOut);
    }

    [Fact]
    public void F4_DefaultLoadsTheFirstSceneSavesAndQuitsInTwoSteps()
    {
        Host.Reset();
        // Clearing the flag lets the startup resolution code run again in this run.
        HQ.resolutionSet = false;
        DegreesScene.Build();
        Find<ResolutionOptions>("StartupOptions").resolution = new Resolution { width = 800, height = 600 };
        Assert.NotNull(HQ.main);
        Assert.NotNull(HQ.Preloads.Game);
        Assert.NotNull(HQ.Preloads.Effects);
        // Main, its preloads and the loading manager's preload link are all set by the time Build
        // returns, before any frame.
        Assert.Same(HQ.loading.preloadsObject, HQ.Preloads.Game.gameObject);
        Host.Frame();
        // The first frame loads the scene named by firstScene.
        Assert.Equal("degrees", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("World"));
        Assert.Equal(1f / 60, HQ.managerDefault.realDeltaTime, 4);

        File.Delete(PlayerPrefs.path);
        HQ.saveFrameCountDown = 2;
        // With the countdown at 2, the first frame writes no file.
        Host.Frame();
        Assert.False(File.Exists(PlayerPrefs.path));
        // The second frame saves and logs the message.
        Assert.Contains("SAVED TO COMPUTER", Logged(Host.Frame));
        Assert.True(File.Exists(PlayerPrefs.path));

        // The first quit is cancelled: the view goes black, the startup size comes back, then it quits.
        Assert.Equal((800, 600), (Screen.width, Screen.height));
        Application.Quit();
        Assert.False(Host.HasQuit);
        // A culling mask of 0 means the main camera draws no layers.
        Assert.Equal(0, Camera.main.cullingMask);
        Host.Frame();
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        Host.Frame();
        Assert.True(Host.HasQuit);

        // A remembered scene is loaded instead of the first.
        Host.Reset();
        HQ.previousScene = "elsewhere";
        Host.BeginScene();
        // Main here holds only the default manager, with degrees as its first scene.
        new GameObject("Main").AddComponent<ManagerDefault>().firstScene = "degrees";
        Host.EndScene();
        Host.Frame();
        HQ.previousScene = "";
        Assert.Equal("elsewhere", Application.loadedLevelName);
    }

    [Fact]
    public void F5_ResolutionInitSetsTheStartupModeOnceARun()
    {
        Host.Reset();
        HQ.resolutionSet = false;
        DegreesScene.Build();
        var options = Find<ResolutionOptions>("StartupOptions");
        options.windowType = WindowType.FullScreen;
        options.resolution = new Resolution { width = 1920, height = 1080 };
        Host.Frame();
        // One frame applies the full-screen mode at the chosen 1920x1080.
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        // The init on Main picks up the options from the StartupOptions object.
        Assert.Same(options, Find<ResolutionInit>("Main").options);
        HQ.ApplyStartupScreenSize();

        // Later ones remove themselves; the stand-in's Screen is left as it is.
        var later = new GameObject("Later").AddComponent<ResolutionInit>();
        Host.Frame();
        // A second init added after the first has run is gone one frame later.
        Assert.False(later);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        // Without "StartupOptions", the default is Maximized: the Windows API, missing here, fails
        // two frames on, and the coroutine's error is logged.
        Host.Reset();
        HQ.resolutionSet = false;
        Host.BeginScene();
        var init = new GameObject("Main").AddComponent<ResolutionInit>();
        Host.EndScene();
        string log = Logged(() => Host.Frames(3));
        Assert.Equal(WindowType.Maximized, init.options.windowType);
        // With no StartupOptions in the scene, the init makes its own options on its own object.
        Assert.Same(init.gameObject, init.options.gameObject);
        Assert.Contains("Error: DllNotFoundException", log);
        Assert.Contains("user32.dll", log);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
    }

    [Fact]
    public void F6_PanelAndBabyEaseToTheirPlacesAndSnapInEditMode()
    {
        Host.Reset();
        Degrees();
        var panel = Find<RectTransform>("Panel");
        var baby = Find<UIBaby>("Baby");
        // Half the 1280x720 screen, placed at 5% of it plus half its size.
        Assert.Equal(new Vector2(640, 360), panel.sizeDelta);
        // 384 is 5% of 1280 (64) plus half of 640 (320), and 216 is 36 plus 180.
        Assert.Equal(new Vector2(384, 216), panel.anchoredPosition);
        Assert.Equal(new Vector2(0, 40), baby.rectT.anchoredPosition);
        Assert.False(baby.movingToTarget);
        baby.targetAnchoredPos = new Vector2(0, 80);
        Host.Frame();
        // A new target anchored position starts the move on the next frame.
        Assert.True(baby.movingToTarget);

        Host.SetPlaying(false);
        panel.GetComponent<UIPanel>().size = new Vector2(0.25f, 0.25f);
        Host.Frame();
        Assert.Equal(new Vector2(320, 180), panel.sizeDelta);
        // In edit mode the new size applies in one frame with no easing. A quarter of the screen
        // is 320x180, placed at 64 + 160 and 36 + 90.
        Assert.Equal(new Vector2(224, 126), panel.anchoredPosition);
    }

    [Fact]
    public void F7_LightAndColoursEaseToTheNewOnes()
    {
        Host.Reset();
        Degrees();
        var light = Find<Light>("Light");
        var colours = Find<ColourChanger>("Colour Changer");
        Find<LightNode>("Light Node").activateManually = true;
        colours.activateManually = true;
        Host.Frames(31);
        // 31 frames, about half a second, bring the intensity to roughly 1.5.
        Assert.Equal(1.5f, light.intensity, 1);
        Assert.True(colours.targetMaterial.GetColor("_Color").r < 0.3f);
        Host.Frames(60);
        Assert.Equal(2, light.intensity);
        Assert.Equal(new Color(1, 0.8f, 0.6f), light.color);
        // Ninety frames after activation, intensity and colours sit exactly on their targets,
        // checked exactly and not within a margin.
        Assert.Equal(new Color(0.2f, 0.1f, 0.3f), colours.targetMaterial.GetColor("_Color"));
        Near(new Vector3(50, 100, -50), light.transform.position);
    }

    [Fact]
    public void F8_AspectUtilitiesBoxTheirCamerasToOneAspect()
    {
        Host.Reset();
        Host.BeginScene();
        var aspect = new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<AspectUtility>();
        aspect._wantedAspectRatio = 4f / 3;
        var ui = new GameObject("UI Camera").AddComponent<Camera>();
        ui.gameObject.AddComponent<MimicAspectUtility>().targetAspectUtility = aspect;
        var wide = new GameObject("Wide Camera").AddComponent<Camera>().gameObject.AddComponent<AspectUtility>();
        wide._wantedAspectRatio = 32f / 9;
        Host.EndScene();
        Host.Frame();
        // 4:3 on 16:9 leaves bars left and right; 32:9 bars above and below.
        Func<Camera, string> rect = c => FormattableString.Invariant($"{c.rect.x:0.###} {c.rect.y:0.###} {c.rect.width:0.###} {c.rect.height:0.###}");
        // On the 1280x720 screen, a 4:3 view takes (4/3)/(16/9) = 0.75 of the width, centred at (1
        // - 0.75) / 2 = 0.125.
        Assert.Equal("0.125 0 0.75 1", rect(aspect.GetComponent<Camera>()));
        // The UI camera copies the main camera's rect through its mimic.
        Assert.Equal("0.125 0 0.75 1", rect(ui));
        // At 32:9 the view takes (16/9)/(32/9) = 0.5 of the height, centred at y = 0.25.
        Assert.Equal("0 0.25 1 0.5", rect(wide.GetComponent<Camera>()));
    }

    [Fact]
    public void HQEasingStepsLandExactlyOnTheTarget()
    {
        Host.Reset();
        Host.Frame();
        Assert.Equal(1f / 60, Time.deltaTime);
        // Six times the distance per second (a tenth a frame) plus one: the last step lands on it.
        float value = 0;
        // The loop is capped at 1000 steps, so an ease that never lands fails the assert instead
        // of hanging.
        for (int i = 0; i < 1000 && value != 10; i++) value = HQ.EaseFloat(value, 10, 6, 1);
        Assert.Equal(10, value);
        // With no linear part, one frame removes a tenth of the distance: 5 - 0.5 = 4.5.
        Assert.Equal(4.5f, HQ.EaseFloat(5, 0, 6, 0), 4);
        // With multiplier 0 and linear 6, a frame's step of 0.1 covers the 0.05 left, and the
        // result is clamped onto the target.
        Assert.Equal(new Vector2(3, 4), HQ.EaseVector2(new Vector2(2.95f, 4), new Vector2(3, 4), 0, 6));
        Assert.Equal(new Vector3(0, 0, 10), HQ.EaseVector3(Vector3.zero, new Vector3(0, 0, 10), 0, 30, 0.5f));
        // The results match a linear step of speed times the last argument. 30 × 0.5 = 15 passes
        // 10 and is clamped to it, while 10 × 0.5 = 5 stops halfway.
        Assert.Equal(new Vector3(0, 0, 5), HQ.EaseVector3(Vector3.zero, new Vector3(0, 0, 10), 0, 10, 0.5f));
    }

    [Fact]
    public void MathEasingCurvesStartAndEndOnTheirValues()
    {
        Host.Reset();
        var types = (HQ.MathEasing.types[])Enum.GetValues(typeof(HQ.MathEasing.types));
        foreach (var type in types)
        {
            // The arguments run from 2 to 10 over a duration of 4, so time 0 must give 2 and time
            // 4 must give 10 for every curve.
            Assert.Equal(2, HQ.MathEasing.CalculateEase(type, 2, 10, 0, 4));
            Assert.Equal(10, HQ.MathEasing.CalculateEase(type, 2, 10, 4, 4));
        }
        // Halfway: Linear, ExpoEaseIn, ExpoEaseOut, SineEaseInOut.
        var middles = new[] { 6f, 2.25f, 9.75f, 6f };
        // At time 2 of 4: Linear gives 2 + 8 × 0.5 = 6, ExpoEaseIn 2 + 8 × 2^-5 = 2.25,
        // ExpoEaseOut 2 + 8 × (1 - 2^-5) = 9.75. Middles pairs with types by position, so it must
        // follow the enum's order.
        for (int i = 0; i < types.Length; i++) Assert.Equal(middles[i], HQ.MathEasing.CalculateEase(types[i], 2, 10, 2, 4), 4);
    }

    [Fact]
    public void ModStaysInRangeForNegatives()
    {
        Host.Reset();
        // C#'s % would give -1, 0, 1 and -2 here. Mod moves the negatives into 0 to 3.
        Assert.Equal(new[] { 3, 0, 1, 2 }, new[] { -1, -4, 5, -6 }.Select(i => HQ.Mod(i, 4)));
        // -30 becomes 60 and 390 becomes 30, always within 0 to 90.
        Assert.Equal(new[] { 60f, 0f, 30f }, new[] { -30f, -90f, 390f }.Select(f => HQ.Mod(f, 90f)));
    }

    [Fact]
    public void CameraWeighsItsTargetsAndPlacesTheOffsetInItsFacing()
    {
        Host.Reset();
        var cam = Rig(90);
        cam.following = true;
        // A linear speed this large covers any distance in the test within one frame, so each
        // frame shows the target position itself.
        cam.easeLinearMove = 100000;
        cam.followTargets.AddRange(new[] { Target("a", 0, 0, 40), Target("b", 10, 0, 70) });
        // [0] weighs 1 + bonus, the rest 1: (0 * 2 + 10 * 1) / 3; the offset turned to face +x.
        cam.bonusWeight = 1;
        cam.onlyOnElement0 = true;
        cam.followOffset = new Vector3(0, 0, -5);
        Host.Frame();
        // Weights 2 and 1 give x = 10/3, then 5 less from the turned offset, and z = (40 × 2 + 70)
        // / 3 = 50.
        Near(new Vector3(10f / 3 - 5, 0, 50), cam.transform.position);

        // The bonus eased over the indices, a destroyed target skipped, and Z dropped.
        cam.onlyOnElement0 = false;
        cam.bonusWeight = 3;
        cam.ignoreZAxis = true;
        var gone = Target("gone", 100, 100);
        cam.followTargets.Insert(1, gone);
        UnityEngine.Object.DestroyImmediate(gone);
        Host.Frame();
        // Weights 1 + 3 and, at index 2 of 3, 1 + round(3 * (1 - 2^(-10/3)), 3) = 3.702.
        Near(new Vector3(37.02f / 7.702f - 5, 0, 0), cam.transform.position);
        // ignoreZAxis zeroes the offset's z field itself, not just its effect on this frame.
        Assert.Equal(0, cam.followOffset.z);

        // [0] alone, its offset's z (all of it) gone with ignoreZAxis.
        cam.averageBetweenTargets = false;
        Host.Frame();
        Near(Vector3.zero, cam.transform.position);
    }

    [Fact]
    public void SmacksHitTheirGoalThenComeBackExactlyToRest()
    {
        Host.Reset();
        var cam = Rig();
        cam.SmackCamera(new Vector2(0, 8), 20, 15);
        float top = 0, widest = 0, turned = 0;
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            top = Mathf.Max(top, cam.transform.position.y);
            widest = Mathf.Max(widest, cam.cam.orthographicSize);
            // Mod maps localEulerAngles' 0 to 360 into -180 to 180, so a small roll either way
            // reads as a small signed number.
            turned = Mathf.Max(turned, HQ.Mod(cam.cam.transform.localEulerAngles.z + 180, 360) - 180);
        }
        Assert.True(top > 4 && widest > 110 && turned > 7, top + " " + widest + " " + turned);
        Host.Frames(240);
        // 240 more frames, four seconds, bring position and zoom back exactly, not just near.
        Assert.Equal(Vector3.zero, cam.transform.position);
        Assert.Equal(100, cam.cam.orthographicSize);
        Assert.Equal(0, HQ.Mod(cam.cam.transform.localEulerAngles.z + 180, 360) - 180, 2);
    }

    [Fact]
    public void ControlsAreFoundByNameAndAnUnknownNameLogs()
    {
        Host.Reset();
        Host.BeginScene();
        var controls = new GameObject("Main").AddComponent<ManagerControls>();
        Host.EndScene();
        // Adding the manager to Main makes it the one HQ.controls refers to.
        Assert.Same(controls, HQ.controls);
        Assert.Equal(new[] { KeyCode.Escape }, controls.GetControl("Menu").inputs);
        // The WORLD control exists but has no keys bound.
        Assert.Empty(controls.GetControl("WORLD").inputs);
        CustomControl missing = null;
        Assert.Contains("Error: Search for input: 'Jump' failed", Logged(() => missing = controls.GetControl("Jump")));
        // An unknown name logs its error and returns null rather than throwing.
        Assert.Null(missing);
    }
}
