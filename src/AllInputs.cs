using UnityEngine;

/// <summary>
/// Looks up keys by their KeyCode name, so bindings can be written and stored as text.
/// </summary>
public static class AllInputs
{
    /// <summary>
    /// The KeyCode with that exact name, e.g. "UpArrow" or "Alpha1".
    /// </summary>
    public static KeyCode GetInputByName(string inputName)
    {
        return (KeyCode)System.Enum.Parse(typeof(KeyCode), inputName);
    }
}
