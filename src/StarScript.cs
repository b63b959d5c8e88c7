/*
 * Shows a star whose brightness depends on how closely its forward axis points along world z.
 * fadeIn is 5z² - 4, and is set to 0 when below 0.2 or when z is negative. Above 0.8 the star is
 * collectable, its collider is on and its sprites glow. Otherwise the collider is off and the
 * sprites dim to a grey of fadeIn / 2. Moving between levels plays an appear or vanish sound at
 * the star while the player is enabled.
 */
using UnityEngine;


public class StarScript : MonoBehaviour {

	private float fadeIn;
	private bool canCollect;
	private int brightLevel = -1;

	public GameObject[] spriterObjects;
	private SpriteRenderer[] spriters;

	public bool GetCanCollect() {
		return this.canCollect;
	}

	/// <summary>
	/// Level 1 is never stored, so sounds play only on changes between 0 and 2. A star fading from
	/// 2 through 1 to 0 plays one vanish sound.
	/// </summary>
	private void SetBrightLevel(int newbl) {
		if (newbl == 1) {
			return;
		}

		if (this.brightLevel != newbl) {
			AudioSource sound;
			if (newbl > this.brightLevel) {
				sound = MotherOfSounds.GetAudioSource("appearLight");
			}
			else {
				sound = MotherOfSounds.GetAudioSource("vanishLight");
			}
			if (BabelScript.IsPlayerEnabled())
			{
				sound.transform.position = transform.position;
				sound.Play();
			}
			this.brightLevel = newbl;
		}
	}

	// Use this for initialization
	void Start () {
		spriters = new SpriteRenderer[spriterObjects.Length];
		for (int i = 0; i < this.spriters.Length; i++) {
			this.spriters[i] = this.spriterObjects[i].GetComponent<SpriteRenderer>();
		}
	}

	// Update is called once per frame
	void Update () {
		this.fadeIn = this.transform.forward.z;
		if (this.fadeIn < 0) {
			this.fadeIn = 0;
		} else { 
			// At z = 1, fadeIn is 1 and the star is collectable. At z = 0.95, fadeIn is 5 * 0.9025
			// - 4 = 0.5125, so the star is dim.
			this.fadeIn *= this.fadeIn * 5f;
			this.fadeIn -= 4f;
			if (this.fadeIn < 0.2f) {
				this.fadeIn = 0.0f;
			}
		}
		
		this.canCollect = false;
		if (this.fadeIn > 0.8f) {
			SetBrightLevel(2);
			// colorOffset runs from 0 at fadeIn 0.8 to 1 at fadeIn 1, raising each channel from
			// 0.75 to 1.5.
			float colorOffset = (this.fadeIn - 0.8f) * 5f;
			this.canCollect = true;
			this.GetComponent<Collider2D>().enabled = true;
			foreach(SpriteRenderer spriter in this.spriters) {
				spriter.material.color = new Color(0.75f + colorOffset * 0.75f, 0.75f + colorOffset * 0.75f, 0.75f + colorOffset * 0.75f);
			}
		}
		else {
			if (this.fadeIn > 0.0f) {
				SetBrightLevel(1);
            }
			else { 
				SetBrightLevel(0);
            }
            this.GetComponent<Collider2D>().enabled = false;
			foreach(SpriteRenderer spriter in this.spriters) {
				spriter.material.color = new Color(this.fadeIn / 2f, this.fadeIn / 2f, this.fadeIn / 2f);
            }
		}
	}

	void OnDestroy() {
		if (this.spriters != null) {
			foreach(SpriteRenderer spriter in this.spriters) {
				if (spriter != null && spriter.material != null) {
					// Reading material gives each renderer its own material instance, which is
					// destroyed here along with the star.
					UnityEngine.Object.DestroyImmediate(spriter.material);
				}
			}
		}
	}
}
