/*
 * Publishes the scene's dialogue runner and variable bank through static fields on Awake, so other
 * scripts such as DegreesDeleteIf can reach them without holding a reference.
 */
using UnityEngine;
public class DegreesDialogManager : MonoBehaviour
{
	public static DegreesDialogManager ins;
	public static DegreesDialogueRunner DialogRunner;
	public static DegreesVarBank VarBank;
	public DegreesDialogueRunner dialogRunner;
	public DegreesVarBank varStore;
	private void Awake()
	{
		DegreesDialogManager.ins = this;
		DegreesDialogManager.DialogRunner = this.dialogRunner;
		DegreesDialogManager.VarBank = this.varStore;
	}
}
