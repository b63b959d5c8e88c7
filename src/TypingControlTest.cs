using UnityEngine;

public class TypingControlTest : MonoBehaviour
{
    public GameObject cleanTextObject;

    private string playerinput = string.Empty;

    void AddChar(char c)
    {
        CleanText textComponent = cleanTextObject.GetComponent<CleanText>();

        // Only spaces, line breaks and characters in the font's alphabet are kept; anything else
        // is silently dropped.
        if (c == ' '
            || c == '\n'
            || textComponent.cleanFont.GetAlphabetIndexOf(c) >= 0)
        {
            playerinput += c;
            textComponent.text = playerinput + "I";
        }
    }

    void DelChars(int count)
    {
        CleanText textComponent = cleanTextObject.GetComponent<CleanText>();

        // A count equal to or above the length clears everything, so deleting 5 from "ab" leaves
        // an empty string.
        if (playerinput.Length > count)
        {
            playerinput = playerinput.Substring(0, playerinput.Length - count);
        }
        else
        {
            playerinput = string.Empty;
        }
        textComponent.text = playerinput + "I";
    }

	// Use this for initialization
	void Start () {
        // Deleting zero characters just draws the empty input with its cursor before any key is
        // pressed.
        DelChars(0);
	}

    void OnGUI()
    {
        if (Event.current.type == EventType.KeyDown)
        {
            switch (Event.current.keyCode)
            {
                case KeyCode.Backspace:
                    // Backspace stops at a line break, so with "ab\n" it does nothing and finished
                    // lines can't be edited.
                    if (playerinput.Length > 0 && playerinput.Substring(playerinput.Length - 1) != "\n")
                    {
                        DelChars(1);
                    }

                    break;

                case KeyCode.Return:
                    AddChar('\n');
                    break;

                case KeyCode.KeypadEnter:
                    AddChar('\n');
                    break;
            }
        }
    }

	// Update is called once per frame
	void Update () {
        string inputString = Input.inputString.ToLower();
        foreach (char c in inputString)
        {
            // Return and keypad Enter also reach OnGUI, which adds their line break.
            if (c != '\n')
            {
                AddChar(c);
            }
        }
	}
}
