using System.Collections.Generic;
using UnityEngine;
using Yarn;
public class DegreesVarBank : Yarn.Unity.VariableStorageBehaviour
{
	public static DegreesVarBank ins;
	// per variable name (with its '$'): scene index -> value set in that scene, in scene order
	private Dictionary<string, SortedList<int, Value>> values = new Dictionary<string, SortedList<int, Value>>();
	private int levelIndex;
	private int timeContext = -1;
	private void Awake()
	{
		DegreesVarBank.ins = this;
	}
	/// <summary>
	/// The current scene, used whenever no dialogue time context is set.
	/// </summary>
	public void SetLevelIndex(int i)
	{
		this.levelIndex = i;
	}
	/// <summary>
	/// The speaker's scene while a dialogue runs, -1 for none.
	/// </summary>
	public void SetTimeContext(int c)
	{
		this.timeContext = c;
	}
	private int CurrentContext()
	{
		return (this.timeContext >= 0) ? this.timeContext : this.levelIndex;
	}
	/// <summary>
	/// Sets the value for scene 'context' and every later scene up to the next one that sets its
	/// own. A negative context (an object outside every scene) means the context in force.
	/// </summary>
	public void SetTimeValue(string variableName, Value value, int context)
	{
		if (context < 0)
		{
			context = this.CurrentContext();
		}
		SortedList<int, Value> history;
		if (!this.values.TryGetValue(variableName, out history))
		{
			history = new SortedList<int, Value>();
			this.values[variableName] = history;
		}
		history[context] = value;
	}
	/// <summary>
	/// The value set in the latest scene at or before the context in force; never set gives the
	/// empty Value.
	/// </summary>
	public override Value GetValue(string variableName)
	{
		int context = this.CurrentContext();
		Value result = Value.NULL;
		SortedList<int, Value> history;
		if (this.values.TryGetValue(variableName, out history))
		{
			foreach (KeyValuePair<int, Value> entry in history)
			{
				if (entry.Key > context)
				{
					break;
				}
				result = entry.Value;
			}
		}
		return result;
	}
	public override void SetValue(string variableName, Value value)
	{
		this.SetTimeValue(variableName, value, this.CurrentContext());
	}
}
