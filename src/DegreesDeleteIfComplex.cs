/*
 * Adds integer and string tests on the same variable, run only when the boolean test in the base
 * class has not already removed the object. If any enabled test matches, Delete removes the object
 * once, through the same disable-or-destroy choice.
 */
using Yarn;
using UnityEngine;
public class DegreesDeleteIfComplex : DegreesDeleteIf
{
	[Header("Compare to specific integer")]
	public bool integerDeleteIfEquals;
	public bool integerDeleteIfLessThan;
	public bool integerDeleteIfGreaterThan;
	public int integerValue;
	[Header("Compare to specific string")]
	public bool stringDeleteIfSame;
	public bool stringDeleteIfDifferent;
	public string stringValue = string.Empty;
	public override void OnSpawn()
	{
		base.OnSpawn();
		if (!this.deleted)
		{
			bool shouldDelete = false;
			Value value = DegreesDialogManager.VarBank.GetValue(this.variableName);
			// The number is rounded before comparison, so 2.6 becomes 3 and counts as equal to an
			// integerValue of 3.
			int roundedValue = Mathf.RoundToInt(value.AsNumber);
			if (this.integerDeleteIfEquals && roundedValue == this.integerValue)
			{
				shouldDelete = true;
			}
			if (this.integerDeleteIfLessThan && roundedValue < this.integerValue)
			{
				shouldDelete = true;
			}
			if (this.integerDeleteIfGreaterThan && roundedValue > this.integerValue)
			{
				shouldDelete = true;
			}
			string asString = value.AsString;
			if (this.stringDeleteIfSame && asString == this.stringValue)
			{
				shouldDelete = true;
			}
			if (this.stringDeleteIfDifferent && asString != this.stringValue)
			{
				shouldDelete = true;
			}
			if (shouldDelete)
			{
				this.Delete();
			}
		}
	}
}
