/*
 * Starts this object's dialogue node when bumped, then triggers its NpcGlowChanger if it has one,
 * looking the component up only until it is found.
 */
using UnityEngine;
[RequireComponent(typeof(DialogVisuals))]
public class DegreesBumperTalker : DegreesBumper
{
	private NpcGlowChanger glowChanger;
	public static DegreesBumperTalker lastBumpedTalker = null;
	public string talkerNode = "Start";
	public override void BumpedByPlayer()
	{
		// A bump is ignored only while dialogue runs and this talker was the last one bumped, so
		// bumping a different talker mid-dialogue starts its node.
		if (!DegreesDialogManager.ins.dialogRunner.isDialogueRunning || DegreesBumperTalker.lastBumpedTalker != this)
		{
			DegreesBumperTalker.lastBumpedTalker = this;
			DegreesDialogManager.ins.dialogRunner.StartSourcedDialogue(this.talkerNode, base.gameObject);
			if (this.glowChanger == null)
			{
				this.glowChanger = base.GetComponent<NpcGlowChanger>();
			}
			if (this.glowChanger != null)
			{
				this.glowChanger.Change();
			}
		}
	}
}
