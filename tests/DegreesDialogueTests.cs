// Tests of game two's dialogue, loading, items and camera framing (D4, D5, D6, D8) in the `degrees`
// scene, then the rules they rest on: TextInsertVars, the time contexts SetLevelIndex stops, the
// option-to-button mapping and command dispatch.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static TestHost;
using Yarn;

/// <summary>
/// Each test begins with Host.Reset and then builds the scene again, and the static accessors below
/// look up the singletons on every read, so they always return the instances of the current build.
/// </summary>
public class DegreesDialogueTests
{
    static DegreesDialogueRunner Runner { get { return DegreesDialogManager.ins.dialogRunner; } }
    static DialogueUI UI { get { return DialogueUI.ins; } }
    static DegreesPlayer Player { get { return DegreesPlayer.ins; } }
    /// <summary>
    /// Talker calls GameObject.Find on every read, so once the Scientist is destroyed it returns
    /// null; the command test relies on this.
    /// </summary>
    static GameObject Talker { get { return GameObject.Find("Scientist"); } }
    /// <summary>
    /// transform.Find returns null when the named child is missing, so a missing child fails the
    /// test with an exception instead of a false assertion.
    /// </summary>
    static string Label(Component button, string child) { return button.transform.Find(child).GetComponent<TextMeshProUGUI>().text; }
    /// <summary>
    /// Only sources under the clip player object are searched, and a clip counts only while one of
    /// them is playing it.
    /// </summary>
    static bool Playing(string clip) { return GameObject.Find("[ Mx CLIP PLAYER ]").GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip); }

    /// <summary>The degrees scene, loaded (the bar is gone at frame 94).</summary>
    static void Degrees()
    {
        DegreesScene.Build();
        // One hundred frames leaves a few frames of margin after the bar is gone.
        Host.Frames(100);
    }

    /// <summary>Walks right into the Scientist, whose dialogue then starts.</summary>
    static void Talk()
    {
        // Twenty-five frames of D carry the player into the Scientist, and the ten frames after
        // that let the dialogue start and type its first characters.
        Hold(KeyCode.D, 25);
        Host.Frames(10);
    }

    /// <summary>The text a one-line node shows, told by the Scientist.</summary>
    static string Said(string text)
    {
        // The string forms a complete Yarn node: a title header, a --- line before the body, and
        // === at the end, so any text can be tested as a node called Said.
        Runner.dialogue.LoadString("title: Said\n---\n" + text + "\n===", "said");
        Runner.StartSourcedDialogue("Said", Talker);
        // The returned text is the full line at once, because typing only limits
        // maxVisibleCharacters.
        Host.Frames(2);
        return UI.lineTMP.text;
    }


    [Fact]
    public void D4_TalkerTypesItsLinesSkipsContinuesPicksAndEndsOnAMove()
    {
        Host.Reset();
        Degrees();
        Talk();
        Assert.True(Runner.isDialogueRunning);
        Assert.Same(Talker, UI.talkerObject);
        Assert.Equal("Scientist", UI.nameTMP.text);
        Assert.Equal("Hello! I'm the scientist of this hall.\nWelcome!", UI.lineTMP.text);
        // While the line is typing, the text already holds the whole line and only 1 to 10
        // characters are visible.
        Assert.InRange(UI.lineTMP.maxVisibleCharacters, 1, 10);
        // The talker tilts while it speaks, and it is level again at zero once the dialogue ends.
        Assert.NotEqual(0f, Talker.transform.localEulerAngles.z);
        Assert.True(Playing("blip"));

        // The open game menu freezes the typing.
        Press(KeyCode.Escape);
        // The visible count is taken while the menu is open and must not change over the next 30
        // frames.
        int shown = UI.lineTMP.maxVisibleCharacters;
        Host.Frames(30);
        Assert.Equal(shown, UI.lineTMP.maxVisibleCharacters);
        Press(KeyCode.Escape);

        // The first press finishes the typing, and the second press moves on to the next line.
        Press(KeyCode.DownArrow);
        Assert.Equal(UI.lineTMP.textInfo.characterCount, UI.lineTMP.maxVisibleCharacters);
        Press(KeyCode.DownArrow);
        Host.Frames(60);
        Assert.Equal("Can I help you?", UI.lineTMP.text);
        // The bubble sits over the talker, a quarter of the way toward the player; the tail points at it.
        Assert.Equal(40 - (40 - Player.transform.position.x) / 4, UI.dialogContainer.position.x, 1);
        // For example, if the player stands at x 20, the bubble sits at 40 - 20/4 = 35 and the
        // tail is offset 40 - 35 = 5 units.
        Assert.Equal(40 - UI.dialogContainer.position.x, ((RectTransform)UI.dialogContainer.Find("Tail")).anchoredPosition.x, 1);
        Press(KeyCode.DownArrow);
        Host.Frames(20);
        Assert.Equal(new[] { "A key, please.", "Change your look!", "Nothing." }, UI.optionButtons.Select(b => Label(b, "Text")));
        // Alpha2 picks the second button, so the Scientist changes: the flower shows and $mood
        // becomes 2.
        Press(KeyCode.Alpha2);
        Host.Frames(60);
        Assert.Equal("How do I look?", UI.lineTMP.text);
        Assert.True(Talker.transform.Find("flower").gameObject.activeSelf);
        Assert.Equal(2, DegreesVarBank.ins.GetValue("$mood").AsNumber);

        // Five frames of walking left end the dialogue, hide the bubble and level the talker.
        Hold(KeyCode.A, 5);
        Assert.False(Runner.isDialogueRunning);
        Assert.False(UI.dialogContainer.gameObject.activeSelf);
        Assert.Equal(0f, Talker.transform.localEulerAngles.z);
    }

    [Fact]
    public void D5_LoadingFreezesAllThenTheFiguresFlyToEndPosAndAllResumes()
    {
        Host.Reset();
        DegreesScene.Build();
        // Two frames after the build, the bar stands at half scale and every part of the game is
        // still switched off.
        Host.Frames(2);
        var bar = UnityEngine.Object.FindObjectOfType<LoadyBar>();
        Assert.Equal(0.5f, bar.fullBar.localScale.x, 2);
        Assert.False(Player.gameObject.activeSelf || Player.enabled || DegreesWorldRotator.ins.enabled
            || DegreesLevelManager.ins.enabled || HQ.camController.enabled);

        // The count starts at 2 because two frames have already run, and the cap of 300 keeps the
        // loop finite if the bar never goes.
        int frames = 2;
        while (bar.gameObject.activeSelf && frames < 300) { Host.Frame(); frames++; }
        Assert.InRange(frames, 60, 120);
        Assert.True(bar.playerFloating.position.x >= bar.endPos.position.x && bar.moonFloating.position.x >= bar.endPos.position.x);
        Assert.True(Player.gameObject.activeSelf && Player.enabled && DegreesWorldRotator.ins.enabled
            && DegreesLevelManager.ins.enabled && HQ.camController.enabled);
        Assert.True(Playing("done loading"));
        Host.Frame();
        // The frame after loading, the camera has left its starting spot at (0, 0, -250).
        Assert.NotEqual(new Vector3(0, 0, -250), HQ.camController.transform.position);
    }

    [Fact]
    public void D6_ItemsFlyFromTheTalkerIntoTheRowAndBack()
    {
        Host.Reset();
        Degrees();
        Talk();
        var bank = DegreesItemBank.ins;
        var key = bank.itemDictionary["Key"];
        Vector3 home = key.transform.position;
        // The second HoldItem for the Key and the HoldItem for Nothing add nothing, so the row
        // holds a single Key.
        bank.HoldItem("Key");
        bank.HoldItem("Key");
        bank.HoldItem("Nothing");
        Assert.Equal(new[] { "Key" }, bank.heldItems);
        Host.Frame();
        // On its first frame the item starts at the talker before it flies to its target.
        Assert.Equal(Talker.transform.position, key.transform.position);
        // The loop waits for the first burst of effects, with a cap of 300 frames.
        for (int i = 0; i < 300 && PlayerGraphic.ins.gotItemVFX.playCount == 0; i++) Host.Frame();
        Assert.True((key.transform.position - key.targetPosition).magnitude <= 1);
        Assert.True(Playing("item got"));
        Assert.Equal(1, PlayerGraphic.ins.gotItemVFX.playCount);

        // A second drop of the same item leaves the list empty and does nothing more; the item
        // turns grey while it flies back to its home.
        bank.DropItem("Key");
        bank.DropItem("Key");
        Assert.Empty(bank.heldItems);
        Assert.True(key.dropping);
        Assert.Equal(Color.grey, key.GetComponent<SpriteRenderer>().color);
        for (int i = 0; i < 300 && key.dropping; i++) Host.Frame();
        Assert.False(key.dropping);
        Assert.Equal(home, key.transform.position);
    }

    [Fact]
    public void D8_CameraFramesTheDialogueZoomsWithHeightAndCatchesFalls()
    {
        Host.Reset();
        Degrees();
        var camera = HQ.camController;
        Talk();
        // During a dialogue the camera follows, in this order, the talker, the player and the
        // bubble.
        Assert.Equal(new[] { "Scientist", "Player", "Dialog Container" }, camera.followTargets.Select(t => t.name));
        Host.Frames(60);
        // The camera x settles between 30 and 40, on the player's side of the talker at 40.
        Assert.InRange(camera.transform.position.x, 30, 40);
        Assert.True(camera.cam.orthographicSize < 110);
        Hold(KeyCode.A, 5);
        Host.Frame();
        Assert.Equal(new[] { "World" }, camera.followTargets.Select(t => t.name));

        // Without height the zoom stays at or below 125.
        for (int i = 0; i < 60; i++)
        {
            // The player is put back at height 150 on every frame, so the zoom can ease above 130
            // over 60 frames.
            Player.transform.position = new Vector3(0, 150, 0);
            Host.Frame();
        }
        Assert.True(camera.cam.orthographicSize > 130);

        // While deathLooping is set, a fall to -230 wraps the player to above 220; with it
        // cleared, the same fall kills the player and switches it off.
        Player.deathLooping = true;
        Player.transform.position = new Vector3(0, -230, 0);
        Host.Frame();
        Assert.True(Player.transform.position.y > 220);
        Player.deathLooping = false;
        Player.transform.position = new Vector3(0, -230, 0);
        Host.Frame();
        Assert.True(Player.dead);
        Assert.False(Player.enabled);
    }

    [Fact]
    public void TextInsertVarsFillsSeveralRepeatedAndBuiltInNamesAndStopsAtAnUnclosedOne()
    {
        Host.Reset();
        Degrees();
        DegreesVarBank.ins.SetValue("$a", new Value("x"));
        DegreesVarBank.ins.SetValue("$b", new Value(2));
        // The escaped \n in the C# source is a backslash-n in the node, and it comes out as a real
        // line break; a name used twice is filled both times.
        Assert.Equal("x and 2, x again.\nend", Said("{$a} and {$b}, {$a} again.\\nend"));
        // The built-in $_skip and $_listen become fixed phrases, an unknown $_ name becomes a
        // bracketed notice, and an unset plain name becomes empty.
        Assert.Equal("I've heard this before. Keep listening. [ ...unknown $_ variable '$_huh'... ] []",
            Said("{$_skip} {$_listen} [{$_huh}] [{$never}]"));
        // At an unclosed brace the rest of the text is left unchanged and the problem is logged.
        string log = Logged(() => Assert.Equal("x {$b", Said("{$a} {$b")));
        Assert.Contains("'{$b' is never closed", log);
    }

    [Fact]
    public void SetLevelIndexStopsADialogueOnlyOutsideItsTimeContext()
    {
        Host.Reset();
        Degrees();
        // The Scientist is in scene 1: scenes 0 and 1 keep it, 2 and -1 stop it.
        Runner.StartSourcedDialogue("Scientist", Talker);
        Runner.SetLevelIndex(0);
        Runner.SetLevelIndex(1);
        Assert.True(Runner.isDialogueRunning);
        // Level 2 lies outside the Scientist's scene 1, so the dialogue stops there.
        Runner.SetLevelIndex(2);
        Assert.False(Runner.isDialogueRunning);
        Runner.StartSourcedDialogue("Scientist", Talker);
        Runner.SetLevelIndex(-1);
        Assert.False(Runner.isDialogueRunning);
        // A source outside every scene has no time context: nothing stops it.
        Runner.StartSourcedDialogue("Scientist", new GameObject("Sign"));
        Runner.SetLevelIndex(7);
        Assert.True(Runner.isDialogueRunning);
    }

    [Fact]
    public void OptionsFillTheLastButtonsAndKeysPickByCount()
    {
        Host.Reset();
        Degrees();
        var all = new[] { "one", "two", "three" };
        for (int count = 1; count <= 3; count++)
        {
            // Every option count from 1 to 3 is tried with every key that picks a valid option.
            for (int key = 1; key <= count; key++)
            {
                int chosen = -1;
                UI.StartCoroutine(UI.RunOptions(new Options(all.Take(count).ToList()), i => chosen = i));
                var shown = UI.optionButtons.Where(b => b.gameObject.activeSelf);
                // Shown buttons fill from the end: for example, two options use the second and
                // third of the three buttons.
                Assert.Equal(UI.optionButtons.Skip(3 - count), shown);
                // Labels count up from 1 on the first shown button, whichever button that is.
                Assert.Equal(Enumerable.Range(1, count).Select(i => i + "."), shown.Select(b => Label(b, "Option #")));
                Host.Frames(10);
                // With one option only key 1 counts.
                if (count == 1) Press(KeyCode.Alpha2);
                // Alpha0 plus the key gives that digit key, and the callback receives the
                // zero-based index key - 1.
                Press(KeyCode.Alpha0 + key);
                Host.Frames(20);
                Assert.Equal(key - 1, chosen);
                Assert.DoesNotContain(UI.optionButtons, b => b.gameObject.activeSelf);
            }
        }
    }

    [Fact]
    public void CommandsReachTheirMethodsWithAndWithoutArgumentsOrAreLogged()
    {
        Host.Reset();
        Degrees();
        Talk();
        // DispatchCommand returns true when a method is found; the words after the component name
        // are passed to it as arguments.
        Assert.True(Runner.DispatchCommand("SHAKECUSTOM Camera 4 5"));
        Assert.True(Runner.DispatchCommand("SHAKE Camera big"));
        Assert.True(Runner.DispatchCommand("CHANGE NpcCommands"));
        Assert.True(Talker.transform.Find("flower").gameObject.activeSelf);
        Assert.True(Runner.DispatchCommand("DESTROYOTHER NpcCommands Bell"));
        Assert.Null(GameObject.Find("Bell"));
        // Destroying the talker leaves GameObject.Find with nothing, so Talker is null.
        Assert.True(Runner.DispatchCommand("DESTROY NpcCommands"));
        Assert.Null(Talker);
        Runner.dialogue.LoadString("title: Nod\n---\n<<nod>>\n===", "nod");
        // No method handles nod, so running it only logs the command.
        Assert.Contains("Command: nod", Logged(() => { Runner.StartSourcedDialogue("Nod", new GameObject("Sign")); Host.Frames(2); }));
    }
}
