// The host's part for game two: builds the bootstrap scene "Main" (the framework managers, their
// preloads and the startup options), whose ManagerDefault loads level "degrees" through the builder
// registered here (camera rig and nodes, the rotating world with its player, five scene templates,
// dialogue with its Yarn source and UI, loading bar, items, sorting, terrain, music and the small
// framework components), and shows one line of its state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes the bootstrap scene and registers BuildLevel as the level 'degrees'. State reads the
/// loaded level through the static 'ins' instances and returns 'level not loaded' until
/// DegreesLevelManager.ins is set.
/// </summary>
public static class DegreesScene
{
    public static void Build()
    {
        // The name registered here must match the firstScene given to ManagerDefault below, or
        // that manager asks for a level with no builder.
        Host.RegisterLevel("degrees", BuildLevel);
        Host.BeginScene();
        // Windowed, so this machine does not call the Windows API at start.
        var options = Add("StartupOptions").AddComponent<ResolutionOptions>();
        options.windowType = WindowType.Windowed;
        // Requests a 1280 by 720 window.
        options.resolution = new Resolution { width = 1280, height = 720 };

        var main = Add("Main");
        // Loading wakes first: ManagerGen and ManagerEffects read HQ.loading in their Awake.
        var loading = main.AddComponent<Loading>();
        // The same string as the registered level name above.
        main.AddComponent<ManagerDefault>().firstScene = "degrees";
        main.AddComponent<ManagerMain>();
        main.AddComponent<ManagerControls>();
        main.AddComponent<ManagerGen>();
        var effects = main.AddComponent<ManagerEffects>();
        main.AddComponent<ManagerSound>();
        main.AddComponent<ResolutionInit>();

        // Each PreCres call adds one PreCreType group of inactive templates and returns them in
        // the order their names are passed, so index 0 is the first name given.
        loading.preloadsObject = Add("Preloads", main.transform);
        loading.preloadsObject.AddComponent<GamePreloaded>();
        // The components go on the templates themselves: SoundEmpty gets an AudioSource and Popup
        // a RectTransform.
        PreCres(loading.preloadsObject, "Misc", "SoundEmpty")[0].AddComponent<AudioSource>();
        PreCres(loading.preloadsObject, "UI", "Popup")[0].AddComponent<RectTransform>();

        loading.preloadsEffectObjects = Add("Effect Preloads", main.transform);
        var effectPreloads = loading.preloadsEffectObjects.AddComponent<EffectsPreloaded>();
        // fades[0] is 'Fade Camera' and fades[1] is 'Fade_Normal'. A camera depth of 10 renders
        // after any camera of lower depth.
        var fades = PreCres(loading.preloadsEffectObjects, "FadeEffect", "Fade Camera", "Fade_Normal");
        fades[0].AddComponent<Camera>().depth = 10;
        fades[1].AddComponent<MeshRenderer>().sharedMaterial = Material("fade");
        fades[1].AddComponent<FadeScript>();
        // The effect list is the group's returned array, so effects[0] is the 'Sparkle' template
        // that gets the Effect.
        effectPreloads.effects = PreCres(loading.preloadsEffectObjects, "MiscEffect", "Sparkle");
        effectPreloads.effects[0].AddComponent<Effect>();
        effectPreloads.textEffects = new[] { PreCres(loading.preloadsEffectObjects, "TextEffect", "Popup Text")[0].AddComponent<TextMesh>() };

        var effectsParent = Add("Effects", main.transform);
        // ManagerEffects and EffectsPreloaded both receive the same 'Tween Effects' object, which
        // sits under 'Effects' on Main.
        effects.tweenEffectParent = effectPreloads.tweenEffectParent = Add("Tween Effects", effectsParent.transform);
        effects.tweenEffectParent.AddComponent<TweenEffectParent>();
        // This 'Fade Camera' is a direct child of Main and keeps its plain name. State counts only
        // children of Main named 'Fade Camera(Clone)', so neither this camera nor the preload
        // template is counted.
        effects.fadeCamera = Add("Fade Camera", main.transform).AddComponent<Camera>();
        effects.fadeCamera.depth = 10;
        Host.EndScene();
    }

    /// <summary>The level "degrees"; the host runs it between BeginScene and EndScene.</summary>
    static void BuildLevel()
    {
        // The influencer and the nodes read HQ.camController in their Start, after every Awake.
        var rig = Add("Camera", null, 0, 0, -250);
        // The rig, its child 'Main Camera' and the influencer below all carry the MainCamera tag.
        rig.tag = "MainCamera";
        var controller = rig.AddComponent<CameraController>();
        // Cam makes each camera orthographic with size 125, a view 250 units high.
        var cam = Cam("Main Camera", rig.transform);
        cam.tag = "MainCamera";
        var aspect = cam.gameObject.AddComponent<AspectUtility>();
        controller.uiCam = Cam("UI Camera", rig.transform);
        // The UI camera copies the aspect of the main camera through that camera's AspectUtility.
        controller.uiCam.gameObject.AddComponent<MimicAspectUtility>().targetAspectUtility = aspect;
        controller.following = true;
        // The follow offset keeps the rig at the same z of -250 it was placed at.
        controller.followOffset = new Vector3(0, 0, -250);
        rig.AddComponent<DegreesCameraManager>();

        var influencer = Add("Camera Influencer");
        influencer.tag = "MainCamera";
        influencer.AddComponent<CameraInfluencer>().active = false;
        // Add puts no Camera on this object, so the next line needs one to be present after the
        // CameraNode is added.
        var node = Add("Camera Node", null, 0, 20, -250).AddComponent<CameraNode>();
        node.GetComponent<Camera>().fieldOfView = 100;
        node.gameObject.AddComponent<CameraNodeDisplayer>();
        var influencerNode = Add("Camera Influencer Node", null, 30, 20);
        // Kept off by the node in the editor, so the scene holds it false.
        influencerNode.AddComponent<CameraInfluencerNode>().doActualMove = false;
        influencerNode.AddComponent<TargetsNode>();

        var world = Add("World").AddComponent<DegreesWorldRotator>();
        // The camera follows the rotating world, not the player; State prints these follow targets
        // by name.
        controller.followTargets.Add(world.gameObject);
        world.playerContainer = Add("Player Container", world.transform);
        // The player sits inside the container at local y 9, and its collider is 8 by 16.
        var player = Add("Player", world.playerContainer.transform, 0, 9);
        player.AddComponent<BoxCollider2D>().size = new Vector2(8, 16);
        player.AddComponent<CleanMover>();
        world.player = player.AddComponent<DegreesPlayer>();
        world.player.reviveAudioClip = Sound("revive");
        var graphic = Thing("graphic", player.transform);
        graphic.AddComponent<PlayerGraphic>().gotItemVFX = graphic.AddComponent<ParticleSystem>();
        // An empty array rather than null, so the sort group has no extra renderers to sort.
        graphic.AddComponent<SortGroup>().extraToSort = new SpriteRenderer[0];
        Thing("hair", graphic.transform, 0, 6).AddComponent<SecondaryVisMover>();
        var cheats = Add("Cheats").AddComponent<DegreesCHEATS>();
        // A 400 by 10 solid floor 150 units below the container's origin, held by the cheats
        // component.
        cheats.cheatFloor = Solid("Cheat Floor", world.playerContainer.transform, 0, -150, 400, 10);

        // Added before the Lab calls below. Their terrains are of type LAB_Tiles, which is the
        // type this settings entry is for; its rim sprite is 32 wide instead of 16.
        var mother = Add("Malleable Mother").AddComponent<MalleableMother>();
        mother.deadWorldMaterial = Material("dead world");
        mother.malleableSettings.Add(new MalleableMother.MalleableSettings
        {
            type = MalleableMother.MalleableTypes.LAB_Tiles,
            nodeSprites = new[] { Sprite("lab node") },
            rimSprites = new[] { Sprite("lab rim", 32) },
            innerMat = Material("lab inner"),
        });

        // Every Scene call puts its template under this manager. The five templates are '0 Lab',
        // '1 Hall', '2 Lab', '3 Hall' and '0 L1 Lab'.
        var levels = Add("Level Manager").AddComponent<DegreesLevelManager>();
        levels.world = world;
        levels.sorter = Add("Sorting Manager").AddComponent<SortingManager>();
        levels.gameObject.AddComponent<DegreesLevelOrganizer>();
        Lab(Scene(levels, "0 Lab", IsDeadWorld.Worlds.Lab));
        var hall = Hall(Scene(levels, "1 Hall", IsDeadWorld.Worlds.Indoor));
        // Placed in the hall at x 40, y 8, just above the hall floor's top at y 0.
        var talker = Thing("Scientist", hall, 40, 8);
        talker.AddComponent<BoxCollider2D>().size = new Vector2(8, 16);
        var bumper = talker.AddComponent<DegreesBumperTalker>();
        bumper.talkerNode = "Scientist";
        bumper.bumpPower = 0.5f;
        // Add does not put a DialogVisuals here, so this line needs one to be present once
        // DegreesBumperTalker is added.
        var visuals = talker.GetComponent<DialogVisuals>();
        visuals.character = SpeechCharacters.Scientist;
        visuals.speechSettings.speakingSound = Sound("blip");
        // The outline material that NpcGlowChanger eases.
        talker.GetComponent<SpriteRenderer>().sharedMaterial = Material("npc outline");
        talker.AddComponent<NpcGlowChanger>();
        // When the change happens, the renderer gets the sprite 'Scientist changed', the 'hat'
        // child can be turned off and the 'flower' child, which starts inactive, can be turned on.
        var changer = talker.AddComponent<NpcChanger>();
        changer.targetRenderer = talker.GetComponent<SpriteRenderer>();
        changer.newSprite = Sprite("Scientist changed");
        changer.disableThisObject = Thing("hat", talker.transform, 0, 10);
        changer.enableThisObject = Thing("flower", talker.transform, 0, 10);
        changer.enableThisObject.SetActive(false);
        // The bell has an 8 by 8 collider. Its 'ringing' child starts inactive, and it carries the
        // variable name '$rang' with the value 1.
        var bell = Thing("Bell", hall, -40, 4).AddComponent<DegreesBumperFx>();
        bell.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(8, 8);
        bell.clip = Sound("bell");
        bell.turnOnObjects = new[] { Thing("ringing", bell.transform, 0, 6) };
        bell.turnOnObjects[0].SetActive(false);
        bell.turnOffObjects = new GameObject[0];
        bell.bumpPower = 0.5f;
        bell.shake = 3;
        bell.varToSet = "$rang";
        bell.varValue = 1;
        var lab = Lab(Scene(levels, "2 Lab", IsDeadWorld.Worlds.Lab));
        // Carries '$metScientist' with deleteIfTrue set and deleteIfFalse unset.
        var crate = Thing("Crate", lab, -40, 8).AddComponent<DegreesDeleteIf>();
        crate.variableName = "$metScientist";
        crate.deleteIfFalse = false;
        crate.deleteIfTrue = true;
        // Set up for the variable '$mood' with an integer less-than test against 1, and to be
        // disabled rather than destroyed.
        var plant = Thing("Plant", lab, 40, 8).AddComponent<DegreesDeleteIfComplex>();
        plant.variableName = "$mood";
        plant.deleteIfFalse = false;
        plant.integerDeleteIfLessThan = true;
        plant.integerValue = 1;
        plant.disableInsteadOfDestroy = true;
        // Set up with the variable '$coin', the possible values 1, 2 and 3, and an empty variable
        // name for the don't-flip check.
        var coin = Thing("Coin", lab, 0, 40).AddComponent<DegreesOnEnterFlip>();
        coin.varName = "$coin";
        coin.dontFlipIfThisVarIsTrue = "";
        coin.possibleValues = new[] { 1, 2, 3 };
        // The only template created with isAlive false, and the only one for the Water world.
        Hall(Scene(levels, "3 Hall", IsDeadWorld.Worlds.Water, false));
        Lab(Scene(levels, "0 L1 Lab", IsDeadWorld.Worlds.Lab));
        var setter = Add("Dialog Visuals Setter").AddComponent<MagicDialogVisualsSetter>();
        setter.character = SpeechCharacters.Scientist;
        setter.dialogVisualsObjects = new[] { visuals };

        var dialog = Add("Dialog Manager");
        var manager = dialog.AddComponent<DegreesDialogManager>();
        // One variable bank serves both the dialogue manager and the runner's variable storage;
        // State reads it through DegreesVarBank.ins.
        manager.varStore = dialog.AddComponent<DegreesVarBank>();
        var runner = manager.dialogRunner = dialog.AddComponent<DegreesDialogueRunner>();
        runner.variableStorage = manager.varStore;
        runner.player = world.player;
        // Reads degrees.yarn.txt and degrees-answers.yarn.txt from the program's base directory
        // while the level is being built. If a file is missing, File.ReadAllText throws and the
        // build stops there.
        runner.sourceText = new[] { "degrees", "degrees-answers" }
            .Select(n => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, n + ".yarn.txt"))) { name = n }).ToArray();

        // The dialogue UI is kept off in the scene; DegreesDialogEnabler switches it on at load.
        var canvas = Ui("Canvas", null);
        // The Canvas component is added before the object is deactivated, and DialogueUI is added
        // after, while the canvas is already inactive.
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.SetActive(false);
        Add("Dialog Enabler").AddComponent<DegreesDialogEnabler>().gobbos = new[] { canvas.gameObject };
        var ui = canvas.gameObject.AddComponent<DialogueUI>();
        ui.playerObject = player;
        ui.dialogContainer = Ui("Dialog Container", canvas);
        ui.dcTopLeft = Ui("Top Left", ui.dialogContainer, -100, 40);
        ui.dcTopRight = Ui("Top Right", ui.dialogContainer, 100, 40);
        ui.lineTMP = Text("Line", ui.dialogContainer);
        ui.continuePrompt = Ui("Continue", ui.dialogContainer, 90, -30).gameObject;
        ui.nameTextContainer = Ui("Name Container", ui.dialogContainer, -80, 20);
        ui.nameTMP = Text("Name", ui.nameTextContainer);
        ui.nameContainerYPlacements = new[] { 20, 45 };
        ui.optionsParent = Ui("Options", ui.dialogContainer);
        ui.optionsParentYPlacements = new[] { 0f, -40f, -60f, -80f };
        ui.optionButtons = new List<Button>();
        for (int i = 0; i < 3; i++)
        {
            // Stacks the three buttons at y 0, -20 and -40. State finds each button's 'Option #'
            // and 'Text' children by those exact names.
            var button = Ui("Button " + (i + 1), ui.optionsParent, 0, -20 * i);
            Ui("Back", button);
            Text("Text", button);
            Text("Option #", button, -80);
            ui.optionButtons.Add(button.gameObject.AddComponent<Button>());
        }
        // Must match the 'Back' child name given to every button above.
        ui.buttonBakObjectName = "Back";
        // Rises from 0 to 6 at the midpoint and falls back to 0 at 1.
        ui.selectButtonCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 6), new Keyframe(1, 0));
        // State reads this child's anchoredPosition.x through dialogContainer.Find("Tail"), so its
        // name and its RectTransform must stay.
        Ui("Tail", ui.dialogContainer, 0, -40).gameObject.AddComponent<DialogTail>();
        ui.gameControlsContainer = Ui("Game Controls", canvas);
        var panel = Ui("Panel", canvas);
        panel.gameObject.AddComponent<UIPanel>().positionIncrements_scnPrc = new[] { new Vector2(0.05f, 0.05f) };
        Ui("Baby", panel).gameObject.AddComponent<UIBaby>().targetAnchoredPos = new Vector2(0, 40);

        var bar = Add("Loady Bar", null, 0, 0, -100).AddComponent<LoadyBar>();
        bar.emptyBar = Add("Empty Bar", bar.transform, 0, -40).transform;
        // The empty bar starts at x scale 0. State prints the full bar's x scale with two
        // decimals, for example '0.50'.
        bar.emptyBar.localScale = new Vector3(0, 1, 1);
        bar.fullBar = Add("Full Bar", bar.transform, 0, -40).transform;
        bar.playerFloating = Add("Player Floating", bar.transform, -30, 20).transform;
        bar.moonFloating = Add("Moon Floating", bar.transform, 30, 30).transform;
        bar.playerFollow = Add("Player Follow", bar.transform, -30, 20).transform;
        bar.moonFollow = Add("Moon Follow", bar.transform, 30, 30).transform;
        bar.endPos = Add("End", bar.transform, 300, 0).transform;
        bar.doneLoadingSound = Sound("done loading");
        runner.loadyBar = bar;

        // Placed 400 units below the origin and holds the two items 'Key' and 'Shell'.
        var items = Add("Item Bank", null, 0, -400).AddComponent<DegreesItemBank>();
        items.itemGotAudioClip = Sound("item got");
        foreach (var name in new[] { "Key", "Shell" }) Thing(name, items.transform).AddComponent<DegreesItem>();

        Add("Background").AddComponent<BackgroundPattern>();
        Add("Game Menu").AddComponent<DegreesGameMenu>();
        var music = Add("Music").AddComponent<DegreesMusicManager>();
        music.levelManager = levels;
        // Clips and volumes are matched by index, so both arrays hold four entries in the same
        // order.
        music.clips = new[] { Sound("lab theme"), Sound("hall theme"), Sound("lab theme 2"), Sound("water theme") };
        music.clipVolumes = new[] { 0.8f, 0.8f, 0.8f, 0.8f };
        // The rotation sound loops; SFXWorldRotation only sets its pitch and volume.
        var rotationSound = Add("SFX World Rotation").AddComponent<AudioSource>();
        // Looping is set here because SFXWorldRotation does not set it.
        rotationSound.loop = true;
        rotationSound.gameObject.AddComponent<SFXWorldRotation>();
        Add("NpcCommands").AddComponent<NpcCommands>();

        var light = Add("Light", null, 0, 100, -50).AddComponent<Light>();
        light.gameObject.AddComponent<ControlTypeTargets>();
        var lightNode = Add("Light Node", null, 50, 100, -50).AddComponent<LightNode>();
        lightNode.lightObject = light;
        lightNode.newLightColour = new Color(1, 0.8f, 0.6f);
        lightNode.newIntensity = 2;
        lightNode.changeDuration = 1;
        lightNode.applyMyPosAndRot = true;
        var colours = Add("Colour Changer").AddComponent<ColourChanger>();
        colours.targetMaterial = Material("background");
        // Sets the target material's '_Color' property to a dark purple.
        colours.colourChanges = new[] { new ColourChanger.MatColourChange { colourName = "_Color", newColour = new Color(0.2f, 0.1f, 0.3f) } };
    }

    /// <summary>Level index and checkpoint, world rotation, spawned scenes and what they hold, player, dialogue, held items,
    /// variables, dead water, sounds playing, the player's sorting, menu, camera, screen and loading.</summary>
    public static string State()
    {
        var levels = DegreesLevelManager.ins;
        // The level builds only after ManagerDefault loads it, so until then State returns this
        // line instead of reading null instances.
        if (levels == null) return "level not loaded";
        var world = DegreesWorldRotator.ins;
        var player = world.player;
        var ui = DialogueUI.ins;
        // Spawned scenes are the world's children whose names end in '(Clone)'. For example, '2
        // Lab(Clone)' prints as '2 Lab' followed by its contents.
        var scenes = world.transform.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).Select(t => t.name.Replace("(Clone)", "") + Contents(t));
        string status = (player.dead ? "dead" : "alive") + (player.enabled ? "" : " disabled") + (player.gameObject.activeInHierarchy ? "" : " hidden");
        // Prints only the characters revealed so far: 'Hello' with maxVisibleCharacters 3 gives
        // 'Hel', and a count beyond the length keeps the whole text. Newlines become a literal \n
        // so the state stays on one line.
        string line = ui.lineTMP.text.Substring(0, Math.Min(ui.lineTMP.maxVisibleCharacters, ui.lineTMP.text.Length)).Replace("\n", "\\n");
        // Lists only active buttons, each as its 'Option #' text, a space, then its 'Text' text.
        var options = ui.optionButtons.Where(b => b.gameObject.activeSelf)
            .Select(b => b.transform.Find("Option #").GetComponent<TextMeshProUGUI>().text + " " + b.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        var bar = UnityEngine.Object.FindObjectOfType<LoadyBar>();
        var camera = HQ.camController;
        // Skips sources at volume 0.005 or below. The invariant culture makes 0.8 print as '0.8'
        // whatever the machine's locale.
        var sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.volume > 0.005f)
            .Select(a => a.clip.name + " " + a.volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        // The dialogue part appears only while the dialog container is active, with a 'Name: '
        // prefix only when the name text is non-empty. A variable is listed only when its AsString
        // is non-empty. The sorting part prints the player's and hair's sortingOrder, then one
        // more than the highest sortingOrder of any SpriteRenderer.
        return "level " + levels.levelIndex + " checkpoint " + levels.GetCheckpoint() + " | world " + Program.V(world.transform.eulerAngles) + " | scenes " + string.Join(", ", scenes)
            + " | player " + Program.V(player.transform.position) + " " + status
            + (ui.dialogContainer.gameObject.activeSelf ? " | line \"" + (ui.nameTMP.text == "" ? "" : ui.nameTMP.text + ": ") + line + "\" options [" + string.Join("; ", options) + "]"
                + " bubble " + Program.V(ui.dialogContainer.position) + " tail x " + ((RectTransform)ui.dialogContainer.Find("Tail")).anchoredPosition.x.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) : "")
            + " | items [" + string.Join(", ", DegreesItemBank.ins.heldItems) + "]"
            + " | vars " + string.Join(" ", new[] { "$metScientist", "$mood", "$coin", "$rang" }.Where(n => DegreesVarBank.ins.GetValue(n).AsString != "").Select(n => n + "=" + DegreesVarBank.ins.GetValue(n).AsString))
            + (BackgroundPattern.ins.waterIsDead ? " | water dead" : "") + " | sounds " + string.Join(", ", sounds)
            + " | sorting player " + player.graphic.GetComponent<SpriteRenderer>().sortingOrder + "-" + player.graphic.transform.Find("hair").GetComponent<SpriteRenderer>().sortingOrder
            + " of " + (UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Max(r => r.sortingOrder) + 1)
            + (DegreesGameMenu.ins.isOpen ? " | menu open" : "")
            + " | camera " + Program.V(camera.transform.position) + " zoom " + camera.cam.orthographicSize.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)
            + (camera.enabled ? "" : " frozen") + " on " + string.Join(", ", camera.followTargets.Select(t => t.name))
            + " | screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full" : "")
            + ", fade cameras " + GameObject.Find("Main").transform.Cast<Transform>().Count(t => t.name == "Fade Camera(Clone)")
            + (bar != null ? " | loading " + bar.fullBar.localScale.x.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                + " figures " + Program.V(bar.playerFloating.position) + " " + Program.V(bar.moonFloating.position) : "");
    }

    /// <summary>A spawned scene's terrain triangles and active things, each by its sprite with its active parts.</summary>
    static string Contents(Transform scene)
    {
        // Skips inactive children and 'Floor'. A terrain prints its triangle count, which is the
        // index count divided by 3, so 12 indices print 'terrain 4'. Any other active child prints
        // its sprite name plus '+name' for each active child of its own, such as 'Scientist+hat',
        // so each of these needs a SpriteRenderer.
        var things = scene.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "Floor")
            .Select(t => t.GetComponent<MalleableTerrain>() != null ? "terrain " + t.GetComponent<MeshFilter>().mesh.triangles.Length / 3
                : t.GetComponent<SpriteRenderer>().sprite.name + string.Concat(t.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => "+" + c.name)));
        // A scene with nothing listed adds an empty string rather than empty brackets.
        return things.Any() ? " (" + string.Join(", ", things) + ")" : "";
    }

    static GameObject Add(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // SetParent is skipped for a null parent, so root objects keep their default placement
        // before the local position is set.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>An object with a sprite of its own name.</summary>
    static GameObject Thing(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = Add(name, parent, x, y);
        // The sprite takes the object's name, which is what Contents prints for things.
        go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        return go;
    }

    /// <summary>A block on the Solid layer.</summary>
    static GameObject Solid(string name, Transform parent, float x, float y, float width, float height)
    {
        var go = Thing(name, parent, x, y);
        go.layer = LayerMask.NameToLayer("Solid");
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    /// <summary>A scene template under the level manager, with the world it belongs to.</summary>
    static Transform Scene(DegreesLevelManager levels, string name, IsDeadWorld.Worlds world, bool alive = true)
    {
        var isDeadWorld = Add(name, levels.transform).AddComponent<IsDeadWorld>();
        isDeadWorld.world = world;
        isDeadWorld.isAlive = alive;
        return isDeadWorld.transform;
    }

    /// <summary>A hall: a plain floor, its top at y 0.</summary>
    static Transform Hall(Transform scene)
    {
        // A floor 240 wide and 50 high centred at y -25 spans y -50 to 0 and x -120 to 120, the
        // same extent as the lab terrain.
        Solid("Floor", scene, 0, -25, 240, 50);
        return scene;
    }

    /// <summary>
    /// A lab: terrain, its top at y 0 with a dip. Its edit-mode Update runs once, as the editor ran
    /// it before the scene was saved: the mesh, the node and rim sprites and the serialized
    /// references to its own components.
    /// </summary>
    static Transform Lab(Transform scene)
    {
        var terrain = Add("Terrain", scene).AddComponent<MalleableTerrain>();
        terrain.gameObject.layer = LayerMask.NameToLayer("Solid");
        terrain.type = MalleableMother.MalleableTypes.LAB_Tiles;
        // The top runs along y 0 from x -120 to 120, except for a dip from x 60 down to y -10 at x
        // 70 and back up at x 80; the bottom is at y -50. Add puts no PolygonCollider2D here, so
        // one must be present after MalleableTerrain is added.
        terrain.GetComponent<PolygonCollider2D>().points = new[]
        {
            new Vector2(-120, 0), new Vector2(60, 0), new Vector2(70, -10), new Vector2(80, 0),
            new Vector2(120, 0), new Vector2(120, -50), new Vector2(-120, -50),
        };
        // Playing is switched off only around this one Update call and switched back on right
        // after, so the rest of the build runs as play mode.
        Host.SetPlaying(false);
        terrain.Update();
        Host.SetPlaying(true);
        return scene;
    }

    /// <summary>Groups of preloaded templates, kept inactive until cloned.</summary>
    static GameObject[] PreCres(GameObject preloads, string typeName, params string[] names)
    {
        var type = Add(typeName, preloads.transform).AddComponent<PreCreType>();
        type.typeName = typeName;
        type.preCres = names.Select(n => Add(n, type.transform)).ToArray();
        // Templates are turned off only after all of them have been created under the group.
        foreach (var preCre in type.preCres) preCre.SetActive(false);
        return type.preCres;
    }

    static RectTransform Ui(string name, Transform parent, float x = 0, float y = 0)
    {
        var rect = Add(name, parent).AddComponent<RectTransform>();
        // Positions are anchored positions relative to the parent's anchors, not local transform
        // positions.
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    static TextMeshProUGUI Text(string name, Transform parent, float x = 0)
    {
        return Ui(name, parent, x).gameObject.AddComponent<TextMeshProUGUI>();
    }

    static Camera Cam(string name, Transform parent)
    {
        var cam = Add(name, parent).AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 125;
        return cam;
    }

    /// <summary>
    /// Sprites are 16 high; only the width varies, for example 32 for 'lab rim'.
    /// </summary>
    static Sprite Sprite(string name, float width = 16) { return UnityEngine.Sprite.Create(name, new Rect(0, 0, width, 16), 1); }

    /// <summary>
    /// Each clip is half a second long: 22050 mono samples at 44100 Hz.
    /// </summary>
    static AudioClip Sound(string name) { return AudioClip.Create(name, 22050, 1, 44100, false); }

    static Material Material(string name) { return new Material((Shader)null) { name = name }; }
}
