/*
 * Lays out text as glyph objects cloned from a child named "glyph", each showing its character's
 * CleanFont material. Update re-renders whenever text differs from renderedText. RenderNewText
 * splits the text into paragraphs on '\n' and, when breaking between words, into words on spaces,
 * then wraps at maxWidthPerLine. It records each rendered line so callers can turn line counts
 * into character counts. Glyph objects are reused across renders, and slots left over from a
 * longer text are hidden. Characters missing from the font still take a slot and a width but stay
 * hidden.
 */
using UnityEngine;

using System.Collections.Generic;

[ExecuteInEditMode]
public class CleanText : MonoBehaviour {
	public GameObject getCleanFontFromObject;
	public CleanFont cleanFont;
	/// <summary>
	/// Starts different from the empty default text, so the first Update renders.
	/// </summary>
	private string renderedText = "<update>";
	private List<string> renderedLines;
	private float renderedTextWidth;
	public string text = "";
	public float widthOfGlyph = 1.0f;
	public float heightOfGlyph = 1.0f;
	public bool breakLinesBetweenWords = true;
	public float maxWidthPerLine = 16.0f * 2;

	/// <summary>
	/// Slot 0 is both the template that clones are made from and the glyph for the first character.
	/// Later slots may hold null until a character needs them.
	/// </summary>
	private List<GameObject> glyphs;
	private GameObject lastActiveGlyph;

	/// <summary>
	/// Because each rendered line keeps its spaces and '\n', the sum is a character offset into the
	/// rendered text. For lines "ab cd\n" and "ef\n", a count of 1 gives 6. RenderNewText must have
	/// run first, because renderedLines is only created there.
	/// </summary>
	public int GetLengthOfFirstXRenderedLines(int count) {
		int len = 0;
		for (int l = 0; l < count && l < this.renderedLines.Count; ++l) {
			print (this.renderedLines[l]);
			len += this.renderedLines[l].Length;
		}
		return len;
	}

	public int GetRenderedLinesCount() {
		return this.renderedLines.Count;
	}

	public float GetTextWidth() {
		return this.renderedTextWidth;
	}
	
	public GameObject GetLastActiveGlyph() {
		return this.lastActiveGlyph;
	}

	// Use this for initialization
	void Awake () {
		if (this.getCleanFontFromObject != null) {
			this.cleanFont = this.getCleanFontFromObject.GetComponent<CleanFont>();
		}

		this.glyphs = new List<GameObject>();
		this.glyphs.Add(this.transform.Find("glyph").gameObject);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// More children than tracked glyphs is treated as leftovers. Every child not named "glyph"
		// is destroyed, the list restarts from the template, and renderedText is cleared so the
		// check below re-renders.
		if (this.transform.childCount > this.glyphs.Count) {
			List<GameObject> deletes = new List<GameObject>();
			foreach(Transform child in transform) {
				if (child.name != "glyph") {
					deletes.Add(child.gameObject);
				}
			}
			foreach(GameObject deleter in deletes) {
				DestroyImmediate(deleter);
			}
			this.glyphs = new List<GameObject>();
			this.glyphs.Add(this.transform.Find("glyph").gameObject);
			this.glyphs[0].SetActive(false);
			this.renderedText = "";
		}
		if (this.text != this.renderedText) {
			RenderNewText();
		}
	}

	private float WidthOfWord(string word) {
		return word.Length * this.widthOfGlyph;
	}

	public void MakeTextStale() {
		// Picks a value that always differs from text ("~" when text is empty, otherwise ""), so
		// the next Update re-renders.
		this.renderedText = this.text == "" ? "~" : "";
	}

	public void RenderNewText() {
		int glyphIndex = 0;
		float currentLineWidth = 0;
		float currentLineHeight = 0;
		this.renderedText = this.text;
		string renderedLine = "";
		this.renderedLines = new List<string>();
		this.renderedTextWidth = 0;
		this.lastActiveGlyph = null;

		foreach(string paragraph in this.text.Split('\n')) {
			string[] words;
			if (this.breakLinesBetweenWords) {
				words = paragraph.Split(' ');
			}
			else {
				words = new string[] { paragraph };
			}
			foreach(string word in words) {
				// A word starts a new line only if it would overflow a line that already holds
				// something. A word longer than a whole line is then split by the per-character
				// check below. With width 1 and a maximum of 32, a 3-letter word at width 30
				// reaches 33 and moves down.
				if (this.breakLinesBetweenWords && currentLineWidth > 0 && currentLineWidth + WidthOfWord(word) > maxWidthPerLine) {
					currentLineWidth = 0;
					currentLineHeight += this.heightOfGlyph;
					this.renderedLines.Add(renderedLine);
					renderedLine = "";
				}
				foreach(char letter in word) {
					int alphabetIndex = this.cleanFont.GetAlphabetIndexOf(letter);
					float deltaWidth = this.widthOfGlyph;
					if (currentLineWidth + deltaWidth > maxWidthPerLine) {
						currentLineWidth = 0;
						currentLineHeight += this.heightOfGlyph;
						this.renderedLines.Add(renderedLine);
						renderedLine = "";
					}
					// Pads the list with nulls so glyphIndex is in range, and the null slot is
					// filled by cloning the template just below.
					while(glyphIndex >= this.glyphs.Count) {
						this.glyphs.Add(null);
					}
					if (this.glyphs[glyphIndex] == null) {
						this.glyphs[glyphIndex] = Instantiate(this.glyphs[0]);
						this.glyphs[glyphIndex].transform.parent = this.glyphs[0].transform.parent;
						this.glyphs[glyphIndex].transform.localRotation = this.glyphs[0].transform.localRotation;
						this.glyphs[glyphIndex].transform.localScale = this.glyphs[0].transform.localScale;
					}
					if (alphabetIndex < 0) {
						this.glyphs[glyphIndex].SetActive(false);
					}
					else {
						this.lastActiveGlyph = this.glyphs[glyphIndex];
						this.glyphs[glyphIndex].SetActive(true);
						// Glyphs advance along negative local x, and lines advance along positive
						// local z.
						this.glyphs[glyphIndex].transform.localPosition = new Vector3(-currentLineWidth, 0, currentLineHeight);
						this.glyphs[glyphIndex].GetComponent<Renderer>().material = this.cleanFont.GetAlphabetMaterial(alphabetIndex);
					}
					++glyphIndex;
					currentLineWidth += deltaWidth;
					renderedLine += letter;
					// Tracks the widest line reached by any character, so trailing spaces never
					// widen it.
					this.renderedTextWidth = Mathf.Max(currentLineWidth, this.renderedTextWidth);
				}
				float spaceWidth = this.widthOfGlyph;
				// The space after a word is counted even when it passes maxWidthPerLine, and the
				// next character's check then wraps.
				currentLineWidth += spaceWidth;
				renderedLine += ' ';
			}
			currentLineWidth = 0;
			currentLineHeight += this.heightOfGlyph;
			// Each rendered line keeps its trailing spaces, and paragraph ends keep '\n' in place of
			// the space added after the last word, so line lengths match the source text.
			this.renderedLines.Add(renderedLine.Remove(renderedLine.Length - 1) + '\n');
			renderedLine = "";
		}
		
		// Hides slots left over from a longer earlier render, skipping slots never filled.
		for (; glyphIndex < glyphs.Count; ++glyphIndex) {
			if (this.glyphs[glyphIndex] != null) {
				this.glyphs[glyphIndex].SetActive(false);
			}
		}
	}
}
