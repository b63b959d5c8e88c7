/*
 * Plays a set of effects when bumped: an optional sound, two lists of objects switched on and off,
 * a camera shake of equal x and y strength, and a dialogue variable set within this object's time
 * context. Each effect is skipped when its field is empty or not positive.
 */
using UnityEngine;
public class DegreesBumperFx : DegreesBumper
{
	public AudioClip clip;
	public GameObject[] turnOnObjects;
	public GameObject[] turnOffObjects;
	public float shake;
	public string varToSet = string.Empty;
	public int varValue;
	public override void BumpedByPlayer()
	{
		if (this.clip != null)
		{
			MultiClipPlayer.ins.PlayPitched(this.clip, 1f, 1f);
		}
		if (this.turnOnObjects.Length > 0)
		{
			foreach (GameObject turnOnObject in this.turnOnObjects)
			{
				turnOnObject.SetActive(true);
			}
		}
		if (this.turnOffObjects.Length > 0)
		{
			foreach (GameObject turnOffObject in this.turnOffObjects)
			{
				turnOffObject.SetActive(false);
			}
		}
		if (this.shake > 0f)
		{
			HQ.camController.ShakeCamera(new Vector2(this.shake, this.shake), 0f, 0f);
		}
		if (this.varToSet != string.Empty)
		{
			// varValue is passed as its decimal text, so 3 becomes "3".
			DegreesVarBank.ins.SetTimeValue(this.varToSet, new Yarn.Value(this.varValue.ToString()), DegreesLevelManager.ins.GetTimeContext(base.gameObject));
		}
	}
}
