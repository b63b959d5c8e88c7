// Tests of game two's world jobs (D1-D3, D7, D9-D13) in the `degrees` scene or a smaller one, then
// the rules they rest on: which side leads and how levelIndex shifts, the checkpoint wrapping, the
// var bank's time contexts, the delete rules, the snapping strength and the triangulation of a
// concave outline.
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;
using Yarn;

public class DegreesWorldTests
{
    static DegreesWorldRotator World { get { return DegreesWorldRotator.ins; } }
    static DegreesLevelManager Levels { get { return DegreesLevelManager.ins; } }
    static DegreesPlayer Player { get { return DegreesPlayer.ins; } }
    static Transform Scene(string name) { return World.transform.Find(name + "(Clone)"); }
    static string Scenes { get { return string.Join(", ", World.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.name.Replace("(Clone)", ""))); } }
    static float OffHome { get { return Quaternion.Angle(World.transform.rotation, Quaternion.Euler(0, 90, 0)); } }
    static bool Playing(string clip) { return Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip); }

    static void Drag(int button, Vector3 from, Vector3 to)
    {
        Host.MoveMouse(from);
        Host.PressMouse(button);
        Host.Frame();
        Host.MoveMouse(to);
        Host.Frame();
        Host.ReleaseMouse(button);
        Host.Frame();
    }

    /// <summary>The degrees scene, past its loading bar.</summary>
    static void Degrees()
    {
        DegreesScene.Build();
        Host.Frame();
        for (int i = 0; i < 600 && Object.FindObjectOfType<LoadyBar>() != null; i++) Host.Frame();
        Host.Frames(5);
    }

    /// <summary>Sets the world's yaw, one frame each.</summary>
    static void Turn(params float[] yaws)
    {
        foreach (float yaw in yaws)
        {
            World.transform.rotation = Quaternion.Euler(0, yaw, 0);
            Host.Frame();
        }
    }

    /// <summary>The turn the action makes from home (velocity none), checked to be about the axis.</summary>
    static float TurnFromHome(Vector3 axis, System.Action action)
    {
        World.rotationVelocity = Vector3.zero;
        World.transform.rotation = Quaternion.Euler(0, 90, 0);
        action();
        Host.Frames(5);
        Quaternion turn = World.transform.rotation * Quaternion.Inverse(Quaternion.Euler(0, 90, 0));
        Assert.True((turn * axis - axis).magnitude < 0.01f);
        return OffHome;
    }

    [Fact]
    public void D1_KeysAndDragsTurnSnapDeathsRewindAndAFallTurnsBackToTheCheckpoint()
    {
        Host.Reset();
        Degrees();
        Hold(KeyCode.I, 10);
        Assert.InRange(OffHome, 5, 10);
        Host.Frames(240);
        Assert.True(OffHome < 0.01f);

        // A left drag yaws about the world's up, a right drag rolls about the screen's axis.
        Assert.True(TurnFromHome(Vector3.up, () => Drag(0, new Vector3(640, 360), new Vector3(650, 360))) > 1);
        Assert.True(TurnFromHome(Vector3.forward, () => Drag(1, new Vector3(900, 360), new Vector3(900, 380))) > 1);
        World.rotationVelocity = Vector3.zero;
        World.transform.rotation = Quaternion.Euler(0, 90, 0);

        // Rolling the floor into the player kills it: the last step is taken back, the turn reversed,
        // and the player is alive where it stood.
        Player.transform.localPosition = new Vector3(-60, 8, 0);
        Host.Frames(10);
        Vector3 standing = Player.transform.position;
        Quaternion before = World.transform.rotation;
        Vector3 velocity = Vector3.zero;
        Host.PressKey(KeyCode.U);
        for (int i = 0; i < 60 && !Player.dead; i++)
        {
            before = World.transform.rotation;
            velocity = World.rotationVelocity;
            Host.Frame();
        }
        Host.ReleaseKey(KeyCode.U);
        Assert.True(Player.dead);
        Assert.Equal(0f, Quaternion.Angle(before, World.transform.rotation), 2);
        Assert.True(World.rotationVelocity.z * velocity.z < 0);
        Host.Frames(30);
        Assert.False(Player.dead);
        Near(standing, Player.transform.position, 0.05f);

        // Idle long enough to snap at full strength, then fall from level 2: the turn back to the
        // checkpoint (level 1) is not pulled back, and the player revives there.
        Host.Frames(900);
        Turn(135, 180);
        Assert.Equal(2, Levels.levelIndex);
        Player.KilledByFalling();
        Host.Frames(100);
        Assert.Equal(1, Levels.levelIndex);
        Assert.True(OffHome < 0.01f);
        Assert.True(Player.enabled && !Player.dead);
        Assert.Equal(0f, Player.transform.localPosition.x, 2);
    }

    [Fact]
    public void D2_ScenesSpawnAsTheirSidesFaceAndGoAsTheyTurnAway()
    {
        Host.Reset();
        Degrees();
        Assert.Equal("1 Hall", Scenes);
        // The next side turns in: its scene spawns entering from the left (OnEnter, then OnSpawn).
        Turn(135);
        Assert.Equal("1 Hall, 2 Lab", Scenes);
        Assert.False(Scene("2 Lab").Find("Plant").gameObject.activeSelf);
        Turn(180);
        Assert.Equal(2, Levels.levelIndex);
        Assert.Equal("2 Lab", Scenes);
        Assert.InRange(DegreesVarBank.ins.GetValue("$coin").AsNumber, 1, 3);
        // Each copy tells its scene's time context; the player is in none.
        Assert.Equal(2, Levels.GetTimeContext(Scene("2 Lab").Find("Coin").gameObject));
        Assert.Equal(-1, Levels.GetTimeContext(Player.gameObject));

        // The water scene is dead: the background hears of it.
        Assert.False(BackgroundPattern.ins.waterIsDead);
        Turn(225, 270);
        Assert.Equal(3, Levels.levelIndex);
        Assert.True(BackgroundPattern.ins.waterIsDead);

        // JumpToCheckpoint: level 1's scenes, rotation and spot at once, the var bank back in level 1.
        Assert.DoesNotContain("Error", Logged(() => { Levels.JumpToCheckpoint(); Host.Frames(2); }));
        Assert.Equal(1, Levels.levelIndex);
        Assert.Equal("1 Hall", Scenes);
        Assert.True(OffHome < 0.01f);
        Assert.Equal("", DegreesVarBank.ins.GetValue("$coin").AsString);

        // On to level 4: its lab becomes the checkpoint; a fall from level 6 turns back two sides.
        Turn(135, 180, 225, 270, 315, 0);
        Assert.Equal(4, Levels.GetCheckpoint());
        Turn(45, 90, 135, 180);
        Assert.Equal(6, Levels.levelIndex);
        Player.KilledByFalling();
        Host.Frames(100);
        Assert.Equal(4, Levels.levelIndex);
        Assert.Equal("0 L1 Lab", Scenes);
        Assert.True(Player.enabled);
    }

    [Fact]
    public void D3_TheBellRingsValuesHoldOnAndSpawnsDeleteAndFlip()
    {
        Host.Reset();
        Degrees();
        Hold(KeyCode.A, 40);
        var bell = Scene("1 Hall").Find("Bell");
        Assert.True(bell.Find("ringing").gameObject.activeSelf);
        Assert.True(Playing("bell"));
        Assert.Equal("1", DegreesVarBank.ins.GetValue("$rang").AsString);

        // Met in the hall's time: the crate of the next lab is deleted; $mood is below 1, so the
        // plant is only switched off; the coin's pick is kept for that lab's time.
        DegreesVarBank.ins.SetTimeValue("$metScientist", new Value("true"), 1);
        Turn(135, 180);
        var lab = Scene("2 Lab");
        Assert.Null(lab.Find("Crate"));
        Assert.False(lab.Find("Plant").gameObject.activeSelf);
        Assert.Equal("1", DegreesVarBank.ins.GetValue("$rang").AsString);
        Assert.Contains(DegreesVarBank.ins.GetValue("$coin").AsString, new[] { "1", "2", "3" });
        Turn(135, 90, 45, 0);
        Assert.Equal("", DegreesVarBank.ins.GetValue("$rang").AsString);
    }

    [Fact]
    public void D7_AChangedNpcComesBackChangedAndIsUndoneOnceItsSceneIsAhead()
    {
        Host.Reset();
        Degrees();
        Object.FindObjectOfType<NpcCommands>().ChangeNpc("Scientist");
        Transform scientist = Scene("1 Hall").Find("Scientist");
        Assert.Equal("Scientist changed", scientist.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(scientist.Find("hat").gameObject.activeSelf);
        Assert.True(scientist.Find("flower").gameObject.activeSelf);

        // Away and back: a new copy, changed again from the remembered index.
        Turn(135, 180, 135, 90);
        scientist = Scene("1 Hall").Find("Scientist");
        Assert.Equal("Scientist changed", scientist.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(scientist.Find("flower").gameObject.activeSelf);

        // Back past the start: the hall, ahead then, is removed and its change undone.
        Turn(45, 0, 315, 270);
        Assert.Equal(-1, Levels.levelIndex);
        Assert.Equal("", Scenes);
        Turn(315, 0, 45, 90);
        scientist = Scene("1 Hall").Find("Scientist");
        Assert.Equal("Scientist", scientist.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(scientist.Find("hat").gameObject.activeSelf);

        // The glow changer eases the outline in when changed and out when undone.
        var glow = scientist.GetComponent<NpcGlowChanger>();
        var material = scientist.GetComponent<SpriteRenderer>().material;
        glow.Change();
        Host.Frame();
        Assert.InRange(material.GetFloat("_strokeSize"), 0.001f, 0.099f);
        Host.Frames(60);
        Assert.Equal(0.1f, material.GetFloat("_strokeSize"));
        glow.UnChange();
        Host.Frames(60);
        Assert.Equal(0f, material.GetFloat("_strokeSize"));
    }

    [Fact]
    public void D9_MusicFollowsTheSidesTheTurningSoundItsSpeedAndClipsOverlapAndFade()
    {
        Host.Reset();
        Degrees();
        var music = Object.FindObjectOfType<DegreesMusicManager>().GetComponents<AudioSource>();
        Assert.Equal(new[] { 0f, 0.8f, 0f, 0f }, music.Select(a => Mathf.Round(a.volume * 100) / 100));
        Assert.Equal((1f, 0f), (music[1].pitch, music[3].pitch));
        Turn(135);
        Assert.Equal(0.8f * 0.7071f, music[2].volume, 3);

        var sound = Object.FindObjectOfType<SFXWorldRotation>().audioSource;
        Assert.Equal("blank", sound.clip.name);
        Hold(KeyCode.J, 20);
        Assert.Equal(0.35f, sound.volume, 2);
        Assert.Equal(0.5f, sound.pitch, 2);
        World.rotationVelocity = Vector3.zero;
        Host.Frames(120);
        Assert.Equal(0f, sound.volume, 3);
        Assert.Equal(0.05f, sound.pitch, 2);
        // 25.2 degrees a second sounds the same at 30 frames a second as at 60.
        World.enabled = false;
        Host.frameTime = 1f / 30f;
        for (int i = 0; i < 10; i++) { World.transform.rotation *= Quaternion.Euler(0, 0.84f, 0); Host.Frame(); }
        Host.frameTime = 1f / 60f;
        Assert.Equal((0.18f, 0.28f), (Mathf.Round(sound.volume * 100) / 100, Mathf.Round(sound.pitch * 100) / 100));

        var clip = AudioClip.Create("ding", 44100, 1, 44100, false);
        MultiClipPlayer.ins.PlayPitched(clip, 1.5f, 1f);
        MultiClipPlayer.ins.PlayPitched(clip);
        var sources = MultiClipPlayer.ins.GetComponentsInChildren<AudioSource>().Where(s => s.clip == clip && s.isPlaying).ToArray();
        Assert.Equal(new[] { 1.5f, 1f }, sources.Select(s => s.pitch));
        MultiClipPlayer.ins.StopAll(clip);
        Host.Frames(2);
        Assert.True(sources.All(s => s.isPlaying && s.volume < 1));
        Host.Frames(3);
        Assert.DoesNotContain(sources, s => s.isPlaying);
    }

    [Fact]
    public void D10_SpritesSortByDepthTheGroupAsOneBlockAndRegatherAfterSpawns()
    {
        Host.Reset();
        Degrees();
        var graphic = Player.graphic.GetComponent<SpriteRenderer>();
        var hair = Player.graphic.transform.Find("hair").GetComponent<SpriteRenderer>();
        // The player was hidden while loading, so the first gather missed it; a spawn regathers.
        Assert.Equal(0, graphic.sortingOrder + hair.sortingOrder);
        Turn(135);
        for (int i = 0; i < 10 && hair.sortingOrder != graphic.sortingOrder + 1; i++) Host.Frame();
        Assert.Equal(graphic.sortingOrder + 1, hair.sortingOrder);
        // Turned 45 degrees, the hall's bell is farther than the player and the Scientist nearer.
        var bell = Scene("1 Hall").Find("Bell").GetComponent<SpriteRenderer>();
        var scientist = Scene("1 Hall").Find("Scientist").GetComponent<SpriteRenderer>();
        Assert.True(bell.sortingOrder < graphic.sortingOrder && hair.sortingOrder < scientist.sortingOrder);

        // The lab goes within the gather's pause, leaving destroyed renderers listed: sorting goes on.
        Assert.DoesNotContain("Error", Logged(() => Turn(90, 60)));
        Assert.True(scientist.sortingOrder < graphic.sortingOrder && hair.sortingOrder < bell.sortingOrder);
    }

    [Fact]
    public void D11_TerrainBuildsItsMeshNodesAndRimsAndGoesDeadForADeadWorld()
    {
        Host.Reset();
        Degrees();
        Turn(135);
        var terrain = Scene("2 Lab").Find("Terrain");
        var mesh = terrain.GetComponent<MeshFilter>().mesh;
        Assert.Equal(7, mesh.vertices.Length);
        Assert.Equal(15, mesh.triangles.Length);
        Assert.Equal("lab inner", terrain.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.True(terrain.GetComponent<MeshRenderer>().enabled);
        var sprites = terrain.GetComponentsInChildren<SpriteRenderer>();
        // A node a corner, and 32-unit rim pieces covering each edge (6+1+1+2+2+8+2).
        Assert.Equal(7, sprites.Count(s => s.sprite.name == "lab node"));
        Assert.Equal(22, sprites.Count(s => s.sprite.name == "lab rim"));
        Assert.All(sprites, s => Assert.StartsWith("malleableTerrainRimMat", s.sharedMaterial.name));

        Turn(90);
        Levels.transform.Find("2 Lab/Terrain").GetComponent<MalleableTerrain>().deadWorld = true;
        Turn(135);
        terrain = Scene("2 Lab").Find("Terrain");
        Assert.False(terrain.GetComponent<MeshRenderer>().enabled);
        sprites = terrain.GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(29, sprites.Length);
        Assert.All(sprites, s => Assert.StartsWith("deadMalleableTerrainRimMat", s.sharedMaterial.name));

        // Switched to CUSTOM in the editor, it rebuilds alive from the settings it holds.
        var custom = terrain.GetComponent<MalleableTerrain>();
        (custom.type, custom.deadWorld, custom.enabled) = (MalleableMother.MalleableTypes.CUSTOM, false, true);
        Host.SetPlaying(false);
        Host.Frame();
        Assert.True(terrain.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(29, terrain.GetComponentsInChildren<SpriteRenderer>().Count(s => s.sharedMaterial.name.StartsWith("malleableTerrainRimMat")));
    }

    [Fact]
    public void D12_EditModeOrdersAndPlacesScenesSetsVisualsAddsTheTargetsNodeAndRefreshesItems()
    {
        Host.Reset();
        Host.SetPlaying(false);
        Host.BeginScene();
        var organizer = new GameObject("Level Manager").AddComponent<DegreesLevelOrganizer>();
        foreach (string name in new[] { "0 L1 Lab", "1 Hall", "2 Lab", "0 Lab" }) new GameObject(name).transform.SetParent(organizer.transform, false);
        var visuals = new GameObject("Scientist").AddComponent<DialogVisuals>();
        var setter = new GameObject("Setter").AddComponent<MagicDialogVisualsSetter>();
        setter.character = SpeechCharacters.Scientist;
        setter.dialogVisualsObjects = new[] { visuals };
        var node = new GameObject("Influencer Node").AddComponent<CameraInfluencerNode>();
        node.doActualMove = true;
        var items = new GameObject("Item Bank").AddComponent<DegreesItemBank>();
        new GameObject("Key").AddComponent<SpriteRenderer>().transform.SetParent(items.transform, false);
        Host.EndScene();

        // Ticked in the editor: scenes reordered by number then side, the character copied, a plain
        // TargetsNode added beside the node, the item bank rebuilt with a bare child set aside.
        organizer.orderize = true;
        setter.goForIt = true;
        var shell = new GameObject("Shell");
        shell.AddComponent<SpriteRenderer>().sprite = Sprite.Create("shell", new Rect(0, 0, 16, 16), 1);
        new GameObject("Junk").transform.SetParent(items.transform, false);
        shell.transform.SetParent(items.transform, false);
        shell.transform.localPosition = new Vector3(5, 5, 0);
        items.refresh = true;
        Host.Frame();
        Assert.Equal("0 Lab, 1 Hall, 2 Lab, 0 L1 Lab", string.Join(", ", organizer.transform.Cast<Transform>().Select(t => t.name)));
        Assert.Equal(SpeechCharacters.Scientist, visuals.character);
        Assert.Empty(setter.dialogVisualsObjects);
        Assert.Single(node.GetComponents<TargetsNode>(), t => t.GetType() == typeof(TargetsNode));
        Assert.False(node.doActualMove);
        Assert.Equal(new Vector3(0, -16, 0), shell.transform.localPosition);
        Assert.Equal("shell", shell.GetComponent<DegreesItem>().sprite.name);
        Assert.Equal("NO ITEM, NO SCRIPT? (Junk)", items.transform.GetChild(1).name);
        Assert.Equal(new Vector3(-16, -8, 0), items.transform.GetChild(1).localPosition);
        Assert.False(items.refresh);

        organizer.organize = true;
        Host.Frame();
        Assert.Equal(270f, organizer.transform.GetChild(1).localEulerAngles.y, 2);
        organizer.organize2D = true;
        Host.Frame();
        Assert.Equal(new Vector3(540, 0, 0), organizer.transform.GetChild(3).localPosition);
        Assert.Equal(Quaternion.identity, organizer.transform.GetChild(3).localRotation);

        // In play the organizer switches itself off and the node displayer empties the editor's list.
        Host.SetPlaying(true);
        CameraNodeDisplayer.editorCameraNodes.Add(node);
        var displayer = new GameObject("Displayer").AddComponent<CameraNodeDisplayer>();
        organizer.orderize = true;
        organizer.transform.GetChild(0).SetAsLastSibling();
        Host.Frame();
        Assert.Empty(CameraNodeDisplayer.editorCameraNodes);
        Assert.True(displayer == null);
        Assert.False(organizer.enabled);
        Assert.Equal("1 Hall", organizer.transform.GetChild(0).name);
    }

    [Fact]
    public void D13_TheEnablerSwitchesItsObjectsOnAndTheCheatFloorShowsOnlyWhenCheating()
    {
        Host.Reset();
        Degrees();
        Assert.True(DialogueUI.ins.gameObject.activeSelf);
        Assert.False(DegreesCHEATS.ins.cheatFloor.activeSelf);

        Host.BeginScene();
        var cheats = new GameObject("Cheats").AddComponent<DegreesCHEATS>();
        cheats.cheatingOn = true;
        cheats.cheatFloor = new GameObject("Cheat Floor");
        cheats.cheatFloor.SetActive(false);
        Host.EndScene();
        Assert.True(cheats.cheatFloor.activeSelf);
    }

    [Fact]
    public void TheLeadingSideShiftsLevelIndexOneAFrameWithinItsRange()
    {
        Host.Reset();
        Degrees();
        // Both sides 1 and 2 face: side 1 leads (visible while side 0 is not); side 2 leads once
        // side 1 is edge-on, and side 1 leads again as soon as it shows.
        Turn(135, 179);
        Assert.Equal(1, Levels.levelIndex);
        // Past the edge in one frame: the shift drops the hall and spawns the side now showing.
        Turn(181);
        Assert.Equal("2 Lab, 3 Hall", Scenes);
        Turn(180);
        Assert.Equal(2, Levels.levelIndex);
        Turn(170);
        Assert.Equal(1, Levels.levelIndex);
        // Two sides ahead at once (offset 2): one step a frame.
        Turn(270);
        Assert.Equal(2, Levels.levelIndex);
        Host.Frames(2);
        Assert.Equal(3, Levels.levelIndex);
        Assert.Equal("3 Hall", Scenes);

        // Behind the start the index goes negative and no scene is there.
        Turn(180, 90, 0, 0, 270);
        Assert.Equal(-1, Levels.levelIndex);
        Assert.Equal("", Scenes);

        // Past the last scene the index stays below levels + 4, folding back a whole turn.
        Levels.levelIndex = 8;
        Turn(45, 90);
        Host.Frame();
        Assert.Equal(5, Levels.levelIndex);
        Assert.Equal("1 Hall", Scenes);
    }

    [Fact]
    public void TheCheckpointTakesTheLiveLabAheadWrappedIntoTheLaterTurn()
    {
        Host.Reset();
        Degrees();
        // Level 0's lab wraps to scene 4, which is not spawned: the checkpoint stays.
        Turn(45, 0);
        Assert.Equal(0, Levels.levelIndex);
        Assert.Equal(1, Levels.GetCheckpoint());
        // A hall facing side 0 leans to the lab after it; a dead terrain is refused.
        Turn(45, 90, 135, 180, 225, 270, 315);
        Assert.Equal(3, Levels.levelIndex);
        var terrain = Scene("0 L1 Lab").GetComponentInChildren<MalleableTerrain>();
        terrain.deadWorld = true;
        Turn(330);
        Assert.Equal(1, Levels.GetCheckpoint());
        terrain.deadWorld = false;
        Turn(330);
        Assert.Equal(4, Levels.GetCheckpoint());
        // Level 8's lab wraps to scene 4, its copy now: the checkpoint stays there.
        Turn(0, 45, 90, 135, 180, 225, 270, 315, 0);
        Assert.Equal(8, Levels.levelIndex);
        Assert.Equal(4, Levels.GetCheckpoint());
    }

    [Fact]
    public void AValueHoldsFromItsSceneOnAndTheTimeContextWins()
    {
        Host.Reset();
        var bank = new GameObject("Bank").AddComponent<DegreesVarBank>();
        bank.SetTimeValue("$a", new Value("x"), 2);
        bank.SetTimeValue("$a", new Value("y"), 5);
        string At(int level) { bank.SetLevelIndex(level); return bank.GetValue("$a").AsString; }
        Assert.Equal(new[] { "", "x", "x", "y", "y" }, new[] { 1, 2, 4, 5, 9 }.Select(At));

        // A dialogue's time context overrides the level for reads and writes; -1 gives it back.
        bank.SetTimeContext(3);
        Assert.Equal("x", bank.GetValue("$a").AsString);
        bank.SetValue("$a", new Value("z"));
        bank.SetTimeContext(-1);
        Assert.Equal(new[] { "x", "z", "y" }, new[] { 2, 4, 9 }.Select(At));
        // An object outside every scene (context -1) writes in the context in force.
        bank.SetTimeValue("$a", new Value("w"), -1);
        Assert.Equal(new[] { "z", "w" }, new[] { 4, 9 }.Select(At));
    }

    [Fact]
    public void DeleteRulesByBoolNumberAndText()
    {
        Host.Reset();
        Host.BeginScene();
        var manager = new GameObject("Dialog Manager").AddComponent<DegreesDialogManager>();
        manager.varStore = manager.gameObject.AddComponent<DegreesVarBank>();
        Host.EndScene();

        bool Kept(DegreesDeleteIf rule, string value)
        {
            manager.varStore.SetTimeValue("$v", new Value(value), 0);
            rule.variableName = "$v";
            rule.OnSpawn();
            Host.Frame();
            return rule != null && rule.gameObject.activeSelf;
        }
        DegreesDeleteIf Plain(bool ifFalse, bool ifTrue) { var d = new GameObject().AddComponent<DegreesDeleteIf>(); d.deleteIfFalse = ifFalse; d.deleteIfTrue = ifTrue; return d; }
        DegreesDeleteIfComplex Complex() { var d = new GameObject().AddComponent<DegreesDeleteIfComplex>(); d.deleteIfFalse = false; return d; }

        Assert.False(Kept(Plain(true, false), "0"));
        Assert.True(Kept(Plain(true, false), "true"));
        Assert.False(Kept(Plain(false, true), "1"));
        Assert.False(Kept(Plain(true, true), "yes"));
        var disabled = Plain(true, false);
        disabled.disableInsteadOfDestroy = true;
        Assert.False(Kept(disabled, ""));
        Assert.True(disabled != null);

        // Numbers are rounded first: 2.6 is 3.
        var equals = Complex(); equals.integerDeleteIfEquals = true; equals.integerValue = 3;
        Assert.False(Kept(equals, "2.6"));
        var less = Complex(); less.integerDeleteIfLessThan = true; less.integerValue = 3;
        Assert.True(Kept(less, "2.6"));
        Assert.False(Kept(less, "2.4"));
        var greater = Complex(); greater.integerDeleteIfGreaterThan = true; greater.integerValue = 3;
        Assert.True(Kept(greater, "3"));
        var same = Complex(); same.stringDeleteIfSame = true; same.stringValue = "red";
        Assert.False(Kept(same, "red"));
        var different = Complex(); different.stringDeleteIfDifferent = true; different.stringValue = "red";
        Assert.True(Kept(different, "red"));
        Assert.False(Kept(different, "blue"));
    }

    [Fact]
    public void SnappingGrowsWhileIdleOnlyWithinTenDegreesAndStopsWithInput()
    {
        Host.Reset();
        Degrees();
        // Idle for long: full strength pulls 5 degrees off home in one step, 15 degrees are left.
        Host.Frames(1000);
        Turn(95);
        Host.Frame();
        Assert.True(OffHome < 0.01f);
        Turn(105);
        Host.Frames(10);
        Assert.Equal(15f, OffHome, 2);

        // Input drops the strength: afterwards the pull starts weak and grows.
        Hold(KeyCode.J, 40);
        Hold(KeyCode.L, 40);
        World.rotationVelocity = Vector3.zero;
        Turn(95);
        Assert.InRange(OffHome, 4.9f, 5);
        Host.Frames(60);
        Assert.InRange(OffHome, 0.01f, 2);
        Host.Frames(120);
        Assert.True(OffHome < 0.01f);
    }

    [Fact]
    public void AConcaveOutlineIsCutIntoTrianglesThatCoverIt()
    {
        // The lab's outline with its dip, both windings: n - 2 triangles, all inside, covering its area.
        var points = new[] { new Vector2(-120, 0), new Vector2(60, 0), new Vector2(70, -10), new Vector2(80, 0), new Vector2(120, 0), new Vector2(120, -50), new Vector2(-120, -50) };
        foreach (var outline in new[] { points, points.Reverse().ToArray() })
        {
            int[] triangles = new Triangulator(outline).Triangulate();
            Assert.Equal(15, triangles.Length);
            float area = 0;
            for (int i = 0; i < triangles.Length; i += 3)
            {
                Vector2 a = outline[triangles[i]], b = outline[triangles[i + 1]], c = outline[triangles[i + 2]];
                area += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
                // No triangle covers the dip's corner at (70,-10) from above.
                Vector2 centre = (a + b + c) / 3;
                Assert.False(centre.x > 60 && centre.x < 80 && centre.y > -(centre.x < 70 ? centre.x - 60 : 80 - centre.x));
            }
            Assert.Equal(240 * 50 - 100, area, 1);
        }
        Assert.Empty(new Triangulator(new[] { Vector2.zero, Vector2.one }).Triangulate());
    }
}
