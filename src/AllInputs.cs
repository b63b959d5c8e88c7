using UnityEngine;

/// <summary>
/// Looks up keys by their KeyCode name, so bindings can be written and stored as text.
/// </summary>
public static class AllInputs
{
    /// <summary>
    /// The KeyCode with that exact name, e.g. "UpArrow" or "Alpha1"; an unknown name logs an
    /// error and gives KeyCode.None.
    /// </summary>
    public static KeyCode GetInputByName(string inputName)
    {
        if (inputName != null && System.Enum.IsDefined(typeof(KeyCode), inputName))
        {
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), inputName);
        }

        Debug.LogError("No input found called " + inputName);

        return KeyCode.None;
    }
}
