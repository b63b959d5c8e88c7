/*
 * When a level enters view, picks one of the listed integers at random and stores it as a string
 * under varName for that level index, unless the second variable is named and true. Both names are
 * checked for a leading $, only logging if missing.
 */
using UnityEngine;

public class DegreesOnEnterFlip : DegreesOnEnter {
	public string varName;
	public string dontFlipIfThisVarIsTrue;
	public int[] possibleValues;
	
	public override void OnEnter(int levelIndex) {
		if (!varName.StartsWith("$")) {
			Debug.LogError("Check that in object '"+gameObject+"' all variable names start with $.");
		}
		if (dontFlipIfThisVarIsTrue != string.Empty) {
			if (!dontFlipIfThisVarIsTrue.StartsWith("$")) {
				Debug.LogError("Check that in object '"+gameObject+"' all variable names start with $.");
			}
			if (DegreesVarBank.ins.GetValue(dontFlipIfThisVarIsTrue).AsBool) {
				return;
			}
		}
		
		HQ.ResetRandomSeed();
		
		string s = possibleValues[Random.Range(0,possibleValues.Length)].ToString();
		DegreesVarBank.ins.SetTimeValue(varName, new Yarn.Value(s), levelIndex);
	}
}
