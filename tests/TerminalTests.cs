// Tests of the text jobs (T1-T3) in the `terminal` scene, then CleanText's wrapping and the
// terminal's line-dropping rules.
using UnityEngine;
using Xunit;
using static TestHost;

public class TerminalTests
{
    /// <summary>
    /// Shown renders a CleanText as a string. '|' separates the lines, and 'I' is the caret.
    /// </summary>
    static string Shown(string name) { return TerminalScene.Shown(GameObject.Find(name).GetComponent<CleanText>()); }

    static void Submit(string input)
    {
        Host.Type(input);
        // The frame lets the typed text register before Return submits it.
        Host.Frame();
        Press(KeyCode.Return);
    }

    /// <summary>A lone CleanText, 10 glyphs wide, in the default alphabet, showing text after a frame.</summary>
    static CleanText Lone(string text)
    {
        Host.BeginScene();
        var font = new GameObject("font").AddComponent<CleanFont>();
        font.fontMaterial = new Material((Shader)null);
        // Ten glyphs is the width the wrapping cases below rely on.
        var clean = TerminalScene.Text(null, "text", font, 10);
        clean.text = text;
        Host.EndScene();
        Host.Frame();
        return clean;
    }

    [Fact]
    public void T1_FontCutsLettersAndTextLaysThemOut()
    {
        Host.Reset();
        TerminalScene.Build();
        Host.Frame();
        var font = GameObject.Find("font").GetComponent<CleanFont>();
        Material j = font.GetAlphabetMaterial(font.GetAlphabetIndexOf('j'));
        Assert.Equal(new Vector2(0.125f, 0.25f), j.GetTextureScale("_MainTex"));
        // A scale of 1/8 by 1/4 cuts one cell of an 8 by 4 atlas. The offset puts j's cell in the
        // second column, halfway up.
        Assert.Equal(new Vector2(0.125f, 0.5f), j.GetTextureOffset("_MainTex"));
        Assert.Equal("welcome to terminal|:::I", Shown("terminaltext"));
    }

    [Fact]
    public void T2_ActiveTerminalEditsAndSubmitsInput()
    {
        Host.Reset();
        TerminalScene.Build();
        Host.Frame();
        Host.Type("Hi 7x");
        Host.Frame();
        // Uppercase is lowered and the 7 never enters the input, where CleanText would show an
        // unknown letter as a space.
        Assert.Equal("welcome to terminal|:::hi xI", Shown("terminaltext"));
        Press(KeyCode.Backspace);
        Press(KeyCode.Return);
        Host.Type("abcdefghijklmnop");
        Host.Frame();
        // Of the sixteen letters typed, only the first twelve are kept.
        Assert.Equal("welcome to terminal|:::hi|:::abcdefghijklI", Shown("terminaltext"));
        Host.Frames(36);
        // 36 frames later, 0.6 s on, the caret is not shown.
        Assert.Equal("welcome to terminal|:::hi|:::abcdefghijkl", Shown("terminaltext"));
    }

    [Fact]
    public void T3_TypingMirrorsKeysWithCaret()
    {
        Host.Reset();
        TerminalScene.Build();
        Host.Frame();
        Submit("ab");
        Host.Type("c");
        Host.Frame();
        Press(KeyCode.Backspace);
        Press(KeyCode.Backspace);
        Host.Frame();
        Assert.Equal("ab|I", Shown("typingtext"));
    }

    [Theory]
    [InlineData("hi wonderful", "hi|wonderful")]
    [InlineData("hi abcdefghijklm", "hi|abcdefghij|klm")]
    [InlineData("a1b c", "a b c")]
    public void TextWrapsBetweenAndInsideWordsAndHidesUnknownLetters(string text, string shown)
    {
        Host.Reset();
        // Ten glyphs wide: "wonderful" no longer fits after "hi " and moves down, a
        // thirteen-letter word breaks after ten, and the unknown 1 shows as a space.
        Assert.Equal(shown, TerminalScene.Shown(Lone(text)));
    }

    [Fact]
    public void ShorterTextHidesGlyphsOfLongerEarlierText()
    {
        Host.Reset();
        CleanText clean = Lone("abcdef");
        clean.text = "ab";
        Host.Frame();
        Assert.Equal("ab", TerminalScene.Shown(clean));
        // Glyph objects are kept. The four extra of the six are hidden rather than destroyed.
        Assert.Equal(6, clean.transform.childCount);
    }

    [Fact]
    public void TerminalDropsOldestLinesPastMaximum()
    {
        Host.Reset();
        TerminalScene.Build();
        Host.Frame();
        Submit("a");
        Submit("b");
        Assert.Equal("welcome to terminal|:::a|:::b|:::I", Shown("terminaltext"));
        Submit("c");
        // The terminal shows at most four lines, so the fifth drops the welcome line.
        Assert.Equal(":::a|:::b|:::c|:::I", Shown("terminaltext"));

        // A wrapped first line drops whole, with no space left before the next.
        Host.Reset();
        TerminalScene.Build();
        GameObject.Find("terminal").GetComponent<ComputerTerminalScript>().initialFirstLine = "welcome to the terminal";
        Host.Frame();
        Submit("a");
        Submit("b");
        Assert.Equal("terminal|:::a|:::b|:::I", Shown("terminaltext"));
    }
}
