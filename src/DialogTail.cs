using UnityEngine;

/// <summary>
/// Points at the talker's head.
/// </summary>
/// @ingroup Dialog
/// @nosubgrouping
public class DialogTail : MonoBehaviour
{
	private RectTransform rectT;
	private Vector3 differenceFromDialogContainer;

	/// The X position the tail must not surpass, so it doesn't go slightly off screen over the UI
	public float xCap = -187f; // Just a little bit in on the default dialog container of x -190.

	#region Functions
		// ------------------------------ Functions ------------------------------

	void Awake()
	{
		differenceFromDialogContainer = transform.localPosition;
	}
	void Start ()
	{
		rectT = transform as RectTransform;
	}

	void Update ()
	{
		if (DialogueUI.ins.talkerObject != null) {
			Vector2 localPos; // Where the talker's screen point would be on the localized canvas space
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle (transform.parent as RectTransform, RectTransformUtility.WorldToScreenPoint(HQ.camController.cam, DialogueUI.ins.talkerObject.transform.position), HQ.camController.cam, out localPos)) {
				// Only X follows the talker, down to xCap; Y keeps its layout value. If the talker's
				// screen point cannot be mapped onto the parent rect, the tail stays where it was
				// last frame.
				rectT.anchoredPosition = new Vector2 (Mathf.Max (localPos.x, xCap), rectT.anchoredPosition.y);
			}
		}
	}
	#endregion
}
