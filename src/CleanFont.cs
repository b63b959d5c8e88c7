/*
 * Cuts one font texture into a grid of glyph cells and makes one material per character of
 * alphabet. Each copy of fontMaterial is offset to its own cell, and cells are filled row by row
 * from the top of the texture. Callers map a character to an index with GetAlphabetIndexOf, then
 * fetch its material with GetAlphabetMaterial. OnDestroy destroys the copies. Awake sets the
 * texture scale on fontMaterial itself, so every copy inherits the one-cell scale.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CleanFont : MonoBehaviour {

	public Material fontMaterial;
	public string alphabet = "abcdefghijklmnopqrstuvwxyz";
	public int charactersPerRow = 8;
	public int charactersPerColumn = 4;
	private float glyphSubWidth;
	private float glyphSubHeight;
	private Material[] alphabetMaterials;

	// Use this for initialization
	void Awake () {
		// Clamping both counts to at least 1 keeps the cell sizes below finite.
		if (this.charactersPerRow < 1) {
			this.charactersPerRow = 1;
		}
		if (this.charactersPerColumn < 1) {
			this.charactersPerColumn = 1;
		}

		this.glyphSubWidth = 1f / this.charactersPerRow;
		this.glyphSubHeight = 1f / this.charactersPerColumn;
		this.alphabetMaterials = new Material[this.alphabet.Length];

		this.fontMaterial.SetTextureScale("_MainTex", new Vector2(this.glyphSubWidth, this.glyphSubHeight));
		for (int alphabetIndex = 0; alphabetIndex < this.alphabetMaterials.Length; ++alphabetIndex){
			this.alphabetMaterials[alphabetIndex] = new Material(this.fontMaterial);
			// The row is flipped because texture offsets count up from the bottom. With 8 per row
			// and 4 rows, cells are 0.125 by 0.25. Index 10 is column 2 of row 1 from the top, so
			// its offset is (0.25, 0.25 * (4 - 1 - 1)) = (0.25, 0.5).
			this.alphabetMaterials[alphabetIndex].SetTextureOffset("_MainTex", new Vector2(this.glyphSubWidth * (alphabetIndex % this.charactersPerRow), this.glyphSubHeight * (this.charactersPerColumn - (alphabetIndex / this.charactersPerRow) - 1)));
		}
	}
	
	void Start () {
	
	}

	void OnDestroy() {
		for (int alphabetIndex = 0; alphabetIndex < this.alphabetMaterials.Length; ++alphabetIndex) {
			Object.DestroyImmediate(this.alphabetMaterials[alphabetIndex]);
		}
	}

	/// <summary>
	/// Returns -1 for a character not in alphabet, and callers treat any negative index as a
	/// character with no glyph.
	/// </summary>
	public int GetAlphabetIndexOf(char c) {
		return this.alphabet.IndexOf(c);
	}

	public Material GetAlphabetMaterial(int index) {
		return this.alphabetMaterials[index];
	}
}
