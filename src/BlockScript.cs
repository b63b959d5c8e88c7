/*
 * Drives one placed block: it shrinks and hides itself once it drifts over 128 units from the
 * origin, collides only while facing far enough along +z, and writes its rounded pose as save
 * text.
 */
using UnityEngine;

public class BlockScript : MonoBehaviour {

	public Sprite[] sprites;
	private bool nosave = false;

	void Start () {
	
	}
	
	void Update () {
		// Scale x drops 1 per second and every axis shrinks by the same ratio; x going from 1 to
		// 0.9 multiplies all axes by 0.9.
		if (transform.position.sqrMagnitude > 128 * 128) {
			nosave = true;
			float newscale  = transform.localScale.x - Time.deltaTime;
			if (newscale <= 0) {
				gameObject.SetActive(false);
				return;
			} else {
				transform.localScale *= newscale / transform.localScale.x;
			}
		}

		GetComponent<Collider2D>().enabled = transform.forward.z > 0.01f;
	}

	public void OnCreate() {
		transform.Find("graphic").GetComponent<SpriteRenderer>().sprite = sprites[Mathf.FloorToInt(Random.Range(0, sprites.Length))];
	}

	/// <summary>
	/// Outputs x,y,z;rx,ry,rz rounded to whole units and degrees, or empty once shrinking has
	/// begun.
	/// </summary>
	public override string ToString() {
		if (nosave) {
			return string.Empty;
		}
		return Mathf.RoundToInt(transform.position.x) + "," + Mathf.RoundToInt(transform.position.y) + "," + Mathf.RoundToInt(transform.position.z) + ";"
		 + Mathf.RoundToInt(transform.rotation.eulerAngles.x) + "," + Mathf.RoundToInt(transform.rotation.eulerAngles.y) + "," + Mathf.RoundToInt(transform.rotation.eulerAngles.z) ;
	}
}
