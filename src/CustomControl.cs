using UnityEngine;

/// <summary>
/// A named control bound to one or more keys; any one of them counts. A control made with a name
/// alone has no keys and serves as a section header.
/// </summary>
[System.Serializable]
public class CustomControl
{
    public string controlName;
    public KeyCode[] inputs;

    public CustomControl(string controlName, params KeyCode[] inputs)
    {
        this.controlName = controlName;
        this.inputs = inputs;
    }

    /// <summary>
    /// True on the frame any of the keys went down.
    /// </summary>
    public bool IsDown()
    {
        for (int i = 0; i < inputs.Length; i++)
        {
            if (Input.GetKeyDown(inputs[i])) { return true; }
        }

        return false;
    }

    /// <summary>
    /// True while any of the keys is held.
    /// </summary>
    public bool IsHeld()
    {
        for (int i = 0; i < inputs.Length; i++)
        {
            if (Input.GetKey(inputs[i])) { return true; }
        }

        return false;
    }

    /// <summary>
    /// 1 while held, else 0, so opposite controls can be subtracted into an axis.
    /// </summary>
    public float GetAxis()
    {
        return IsHeld() ? 1f : 0f;
    }
}
