/*
 * On spawn, reads a dialogue variable from the shared variable bank and removes this object when
 * the variable's boolean value meets the chosen condition, either by disabling or by destroying
 * it. Empty or unprefixed names are reported in the log, and deleted records the outcome for
 * subclasses.
 */
using System;
using Yarn;
using UnityEngine;
public class DegreesDeleteIf : DegreesOnSpawn
{
	internal bool deleted;
	public string variableName;
	public bool deleteIfFalse = true;
	public bool deleteIfTrue;
	public bool disableInsteadOfDestroy;
	public override void OnSpawn()
	{
		bool shouldDelete = false;
		if (this.variableName == string.Empty)
		{
			Debug.LogError("Check that in object '" + base.gameObject + "' there is text in the Variable Name field.");
		}
		if (!this.variableName.StartsWith("$"))
		{
			Debug.LogError("Check that in object '" + base.gameObject + "' all variable names start with $.");
		}
		Value value = DegreesDialogManager.VarBank.GetValue(this.variableName);
		// Both flags can be set, and the object is then removed whatever the value is.
		if (this.deleteIfFalse && !value.AsBool)
		{
			shouldDelete = true;
		}
		if (this.deleteIfTrue && value.AsBool)
		{
			shouldDelete = true;
		}
		if (shouldDelete)
		{
			this.Delete();
		}
	}
	public void Delete()
	{
		if (this.disableInsteadOfDestroy)
		{
			base.gameObject.SetActive(false);
		}
		else if (base.gameObject != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		this.deleted = true;
	}
}
