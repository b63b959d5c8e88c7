// The host's part for the text scripts: builds scene `terminal` (a CleanFont, a ComputerTerminalScript
// with its "terminaltext" CleanText, and a TypingControlTest with its own CleanText), and shows the
// text each CleanText's glyphs draw.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class TerminalScene
{
    static CleanText terminalText, typingText;

    public static void Build()
    {
        Host.BeginScene();
        var font = new GameObject("font").AddComponent<CleanFont>();
        font.fontMaterial = new Material((Shader)null) { name = "font" };
        font.alphabet = "abcdefghijklmnopqrstuvwxyz.:I";
        var terminal = new GameObject("terminal").AddComponent<ComputerTerminalScript>();
        terminal.playerKeyboardInput = true;
        terminal.maximumNumberOfLines = 4;
        terminal.maximumPlayerInputChars = 12;
        terminalText = Text(terminal.transform, "terminaltext", font, 20);
        var typing = new GameObject("typing").AddComponent<TypingControlTest>();
        typingText = Text(typing.transform, "typingtext", font, 10);
        typing.cleanTextObject = typingText.gameObject;
        Host.EndScene();
    }

    /// <summary>A CleanText with its "glyph" child, taking its font from the font's object.</summary>
    public static CleanText Text(Transform parent, string name, CleanFont font, float width)
    {
        var text = new GameObject(name).AddComponent<CleanText>();
        text.transform.SetParent(parent, false);
        text.getCleanFontFromObject = font.gameObject;
        text.maxWidthPerLine = width;
        new GameObject("glyph").AddComponent<MeshRenderer>().transform.SetParent(text.transform, false);
        return text;
    }

    public static string State()
    {
        return "terminal \"" + Shown(terminalText) + "\"  typing \"" + Shown(typingText) + "\"";
    }

    /// <summary>The letters of the active glyphs at their places (columns along -x, lines along z), lines joined by '|'.</summary>
    public static string Shown(CleanText text)
    {
        var lines = new List<StringBuilder>();
        foreach (Transform glyph in text.transform)
        {
            if (!glyph.gameObject.activeSelf) continue;
            int line = Mathf.RoundToInt(glyph.localPosition.z / text.heightOfGlyph);
            int column = Mathf.RoundToInt(-glyph.localPosition.x / text.widthOfGlyph);
            while (lines.Count <= line) lines.Add(new StringBuilder());
            while (lines[line].Length <= column) lines[line].Append(' ');
            Material material = glyph.GetComponent<Renderer>().sharedMaterial;
            for (int i = 0; i < text.cleanFont.alphabet.Length; i++)
                if (text.cleanFont.GetAlphabetMaterial(i) == material) lines[line][column] = text.cleanFont.alphabet[i];
        }
        return string.Join("|", lines);
    }
}
