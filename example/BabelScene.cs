// The host's part for game one: builds scene "babel" from the real components of src/ (camera,
// controls, the sound hub, the BabelScript world with its player, template block and two levels, a
// MouseLook camera, a RotateMatch and a SuperBasicBlockScript), and shows one line of its state.
using System.Linq;
using UnityEngine;

public static class BabelScene
{
    /// <summary>
    /// Filled in Build before the first Block call. Block hands this same array to every
    /// BlockScript and takes its front and back sprites from entries 0 and 1, so it needs at least
    /// two entries; Build makes three.
    /// </summary>
    static Sprite[] blockSprites;

    /// <summary>
    /// Everything is created between Host.BeginScene and Host.EndScene, in an order the helpers
    /// depend on: the block sprites come before any Block call, and the world comes before its
    /// player, its template block and its levels.
    /// </summary>
    public static void Build()
    {
        Random.InitState(1); // the same picks each run, so the printed lines repeat
        Host.BeginScene();
        // The camera sits at z -250, in front of the z 0 plane the scene is laid on. An
        // orthographic size of 200 is half the view's height, so the view spans 400 units from top
        // to bottom.
        var cam = Add("Main Camera", null, 0, 0, -250).AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographic = true;
        cam.orthographicSize = 200;
        Add("controls").AddComponent<ManagerControls>();

        // Every sound becomes a child of the MotherOfSounds object. The sources from the first
        // list play at full volume and do not loop.
        var sounds = Add("sounds").AddComponent<MotherOfSounds>().transform;
        foreach (var name in new[] { "appearLight", "vanishLight", "click1", "click2", "click3", "victory", "fall2death", "dead1", "dead2", "jumping", "landing" })
            Sound(sounds, name, 1);
        // Each of these three names gets its own SoundmakerScript child with two sources. For
        // 'ambience' they are 'layerspeaker#7' at 1 and 'ambience2' at 0.5, both looping. For
        // 'footstep' they are 'footstep1' at 1 and 'footstep2' at 0.5, neither looping.
        foreach (var name in new[] { "ambience", "footstep", "cant" })
        {
            var maker = Add(name, sounds).AddComponent<SoundmakerScript>().transform;
            Sound(maker, name == "ambience" ? "layerspeaker#7" : name + "1", 1).loop = name == "ambience";
            Sound(maker, name + "2", 0.5f).loop = name == "ambience";
        }

        // Makes the sprites 'block0' to 'block2', which must exist before the first Block call
        // below.
        blockSprites = Sprites("block", 3);
        var world = Add("babel").AddComponent<BabelScript>();
        world.startingLevel = 1;
        var player = Add("player", world.transform, 0, 12);
        player.AddComponent<BoxCollider2D>().size = new Vector2(8, 16);
        // Only the player's mover gets an air jump; the crate's CleanMover keeps its default.
        player.AddComponent<CleanMover>().airJumps = 1;
        var animator = player.AddComponent<PlayerAnimator>();
        animator.sprites = Sprites("player", 5);
        // Indexes into the player's five sprites: the walk cycles 0, 1, 0, 2, so it uses only the
        // first three.
        animator.walkanim = new[] { 0, 1, 0, 2 };
        Add("graphic", player.transform).AddComponent<SpriteRenderer>();
        // Named 'bloc', placed directly under the world rather than in levelsFolder, on layer 8.
        Block(world.transform, "bloc", 0, 0, 8);

        var levels = Add("levelsFolder", world.transform).transform;
        var one = Add("1", levels).transform;
        Add("playerstart", one, -24, 8);
        // Nine floor blocks from x -64 to 64 in steps of 16. Those left of x 16 (x -64 to 0) sit
        // at y -8 and the rest (16 to 64) at y -7, which leaves a one-unit step.
        for (int x = -64; x <= 64; x += 16) Block(one, "block", x, x < 16 ? -8 : -7, 8);
        Block(one, "far", 136, 0, 8);
        // Sits on top of the floor block at x 64: that block spans y -15 to 1, and this one spans
        // y 1 to 17.
        Block(one, "killblock", 64, 9, 9);
        Star(one, -24, 44);
        // Added on layer 8 with its own CleanMover but no BlockScript, so State's block count
        // leaves it out.
        var crate = Add("crate", one, 48, 9, 0, 8);
        crate.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
        crate.AddComponent<CleanMover>();
        Add("graphic", crate.transform).AddComponent<SpriteRenderer>().sprite = blockSprites[0];

        var two = Add("2", levels).transform;
        Add("playerstart", two, 0, 340);
        // Five blocks from x -32 to 32 at y -112; the player start for level 2 is 452 units above
        // them at y 340.
        for (int x = -32; x <= 32; x += 16) Block(two, "block", x, -112, 8);
        Block(two, "killblock", 48, -96, 9);
        Star(two, 40, 100);

        // This second camera has no MainCamera tag, so Camera.main in State still returns the
        // first camera.
        Add("look camera", null, 0, 0, -250).AddComponent<Camera>().gameObject.AddComponent<MouseLook>();
        Add("compass").AddComponent<RotateMatch>().rotateMatchTarget = world.gameObject;
        Add("grid block", null, 5, 7, 1).AddComponent<SuperBasicBlockScript>().lockedRotation = true;
        Host.EndScene();
    }

    /// <summary>Level, world rotation, player, crate, camera, blocks, mouse look, grid block and the sounds playing.</summary>
    public static string State()
    {
        // Finds objects by type and by the names Build gave them ('player', 'levelsFolder',
        // 'graphic', 'crate'), so renaming any of them breaks this method.
        var world = Object.FindObjectOfType<BabelScript>();
        var player = world.transform.Find("player");
        var animator = player.GetComponent<PlayerAnimator>();
        // The current level is the first child of levelsFolder whose own active flag is set. If no
        // child is active, level stays null and prints as '-'.
        var level = world.transform.Find("levelsFolder").Cast<Transform>().FirstOrDefault(l => l.gameObject.activeSelf);
        var cam = Camera.main;
        // Checked in order and the first match wins. A camera x beyond 5000 reads 'black'; then a
        // dead player reads, for example, 'dead 1.5s'; then a disabled animator reads 'frozen';
        // then 'falling too fast'; anything else reads 'alive'.
        string status = cam.transform.position.x > 5000 ? "black"
            : animator.IsDead() ? "dead " + animator.HasBeenDeadFor().ToString("0.0") + "s"
            : !animator.enabled ? "frozen" : animator.IsFallingTooFast() ? "falling too fast" : "alive";
        // Lists only non-looping sources under the sound hub that are playing, by their object
        // names, so the looping ambience sources never appear.
        var playing = Object.FindObjectOfType<MotherOfSounds>().GetComponentsInChildren<AudioSource>()
            .Where(s => s.isPlaying && !s.loop).Select(s => s.name);
        // The crate is printed only while the current level holds one and that crate is itself
        // active.
        var crate = level == null ? null : level.Find("crate");
        return "level " + (level == null ? "-" : level.name) + " | world " + Program.V(world.transform.eulerAngles)
            + " | player " + Program.V(player.position) + " " + status + " " + player.Find("graphic").GetComponent<SpriteRenderer>().sprite.name
            + (crate != null && crate.gameObject.activeSelf ? " | crate " + Program.V(crate.position) : "")
            + " | cam " + Program.V(cam.transform.position) + " size " + cam.orthographicSize.ToString("0.#")
            + " | blocks " + Object.FindObjectsOfType<BlockScript>().Length
            + " | look " + Program.V(Object.FindObjectOfType<MouseLook>().transform.eulerAngles)
            + " | grid " + Program.V(Object.FindObjectOfType<SuperBasicBlockScript>().transform.position)
            + " | sounds " + string.Join(",", playing);
    }

    /// <summary>
    /// SetParent keeps local values, so x, y and z are relative to the parent; a null parent leaves
    /// the object at the root.
    /// </summary>
    static GameObject Add(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static AudioSource Sound(Transform parent, string name, float volume)
    {
        var source = Add(name, parent).AddComponent<AudioSource>();
        // Each clip is one second long: 44100 samples on one channel at 44100 Hz, not streamed.
        source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        source.volume = volume;
        return source;
    }

    static Sprite[] Sprites(string name, int count)
    {
        // Names each sprite with its index appended; for example, Sprites("player", 5) gives
        // player0 to player4, each with a 16 by 16 rect.
        return Enumerable.Range(0, count).Select(i => Sprite.Create(name + i, new Rect(0, 0, 16, 16), 1)).ToArray();
    }

    /// <summary>A 16-unit block: solid (layer 8) or killing (9), its front face "graphic" and its back.</summary>
    static void Block(Transform parent, string name, float x, float y, int layer)
    {
        var block = Add(name, parent, x, y, 0, layer);
        block.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
        block.AddComponent<BlockScript>().sprites = blockSprites;
        Add("graphic", block.transform).AddComponent<SpriteRenderer>().sprite = blockSprites[0];
        Add("back", block.transform).AddComponent<SpriteRenderer>().sprite = blockSprites[1];
        // CullFlipper is added last, once both the front and back renderers exist.
        block.AddComponent<CullFlipper>();
    }

    static void Star(Transform level, float x, float y)
    {
        // The star goes on layer 10. Its only sprite object for StarScript is the child 'glow'.
        var star = Add("itemstar", level, x, y, 0, 10);
        star.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
        var glow = Add("glow", star.transform);
        var spriter = glow.AddComponent<SpriteRenderer>();
        spriter.sprite = Sprite.Create("star", new Rect(0, 0, 16, 16), 1);
        spriter.sharedMaterial = new Material((Shader)null) { name = "Sprites-Default" };
        star.AddComponent<StarScript>().spriterObjects = new[] { glow };
    }
}
