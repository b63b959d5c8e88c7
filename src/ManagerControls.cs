/*
 * Holds the game's named input bindings and exposes the ones gameplay reads as fields. Awake
 * registers this instance as HQ.controls and then fills each field by looking up its label in
 * controls, which starts out as the static defaults table. The labels in SetupControlsForUse must
 * match the labels in that table exactly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManagerControls : MonoBehaviour
{
    //Available Controls in game
    public CustomControl playerUp;
    public CustomControl playerDown;
    public CustomControl playerLeft;
    public CustomControl playerRight;

    public CustomControl worldUp;
	public CustomControl worldDown;
	public CustomControl worldRight;
	public CustomControl worldLeft;
	public CustomControl worldCW;
	public CustomControl worldCCW;

    public CustomControl dialog1;
    public CustomControl dialog2;
    public CustomControl dialog3;

    public CustomControl menu;

    /// <summary>
    /// The initializer assigns the static array itself, not a copy. Static fields are initialised
    /// before any instance exists, so defaults is already filled here even though it is declared
    /// below.
    /// </summary>
    public CustomControl[] controls = defaults;


    /// <summary>
    /// Entries built with a name only ("GAME", "PLAYER", "WORLD", "DIALOG") carry no inputs and
    /// separate the groups. The others pair a label with one or two inputs resolved by name through
    /// AllInputs; for example, "Up" takes W and UpArrow.
    /// </summary>
    public static CustomControl[] defaults = new CustomControl[]
    {
							new CustomControl("GAME"),
        new CustomControl("Menu", AllInputs.GetInputByName("Escape")),

							new CustomControl("PLAYER"),
		new CustomControl("Up", AllInputs.GetInputByName("W"), AllInputs.GetInputByName("UpArrow")),
		new CustomControl("Down", AllInputs.GetInputByName("S"), AllInputs.GetInputByName("DownArrow")),
		new CustomControl("Left", AllInputs.GetInputByName("A"), AllInputs.GetInputByName("LeftArrow")),
		new CustomControl("Right", AllInputs.GetInputByName("D"), AllInputs.GetInputByName("RightArrow")),

							new CustomControl("WORLD"),
		new CustomControl("World Up", AllInputs.GetInputByName("I")),
		new CustomControl("World Down", AllInputs.GetInputByName("K")),
		new CustomControl("World Left", AllInputs.GetInputByName("J")),
		new CustomControl("World Right", AllInputs.GetInputByName("L")),
		new CustomControl("Clockwise", AllInputs.GetInputByName("O")),
		new CustomControl("C. Clockwise", AllInputs.GetInputByName("U")),

                            new CustomControl("DIALOG"),
        new CustomControl("Option 1", AllInputs.GetInputByName("Alpha1")),
		new CustomControl("Option 2", AllInputs.GetInputByName("Alpha2")),
		new CustomControl("Option 3", AllInputs.GetInputByName("Alpha3")),
    };

    /// <summary>
    /// Each lookup uses the exact label, so renaming an entry in defaults without updating the
    /// string here leaves that field null and logs an error.
    /// </summary>
    public void SetupControlsForUse()
    {
        playerUp = GetControl("Up");
        playerDown = GetControl("Down");
        playerLeft = GetControl("Left");
        playerRight = GetControl("Right");

        worldUp = GetControl("World Up");
        worldDown = GetControl("World Down");
        worldRight = GetControl("World Right");
        worldLeft = GetControl("World Left");
        worldCW = GetControl("Clockwise");
        worldCCW = GetControl("C. Clockwise");

        dialog1 = GetControl("Option 1");
        dialog2 = GetControl("Option 2");
        dialog3 = GetControl("Option 3");

        menu = GetControl("Menu");
    }

    void Awake()
    {
        // The global reference is set before the fields are resolved.
        HQ.controls = this;

        SetupControlsForUse();
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// A linear search returns the first entry whose controlName matches case-sensitively, so a
    /// duplicate label after the first can never be returned.
    /// </summary>
    public CustomControl GetControl(string controlName)
    {
        for (int i = 0; i < controls.Length; i++)
        {
            if (controls[i].controlName == controlName)
            {
                return controls[i];
            }
        }

        // On a miss the error is logged and null is returned; no exception is thrown here.
        Debug.LogError("Search for input: '" + controlName + "' failed");

        return null;
    }
}
