/*
 * Runs a CleanText child named "terminaltext" as a scrolling terminal. terminalOutput holds the
 * history and playerInput holds the line being typed. While the terminal waits for input, the
 * shown text adds a newline, inputHeader, the input and inputCursor. Printable keys come from
 * Input.inputString in Update, while Backspace and Return or Enter come from OnGUI key events.
 * Each change goes through UpdateText, which re-renders at once and trims the history to
 * maximumNumberOfLines. Only the terminal held in the static activeTerminal takes keys, and the
 * cursor blinks by toggling CleanText's last active glyph.
 */
using UnityEngine;


public class ComputerTerminalScript : MonoBehaviour {
	public string initialFirstLine = "welcome to terminal";
	public string inputHeader = ":::";
	public string inputCursor = "I";
	public float inputCursorBlinkPeriod = 0.6f;
	public int maximumNumberOfLines = 30;
	public int maximumPlayerInputChars = 64;
	public bool playerKeyboardInput;
	private bool waitingForInput;
	private float inputCursorBlinkTimer;
	private CleanText cleanText;
	private string terminalOutput;
	private string playerInput;

	public static ComputerTerminalScript activeTerminal = null;

	/// <summary>
	/// Makes this the active terminal only on the first call while not yet waiting.
	/// </summary>
	public void StartAcceptingInput() {
		if (!this.waitingForInput) {
			this.waitingForInput = true;
			ComputerTerminalScript.activeTerminal = this;
			UpdateText();
		}
	}

	/// <summary>
	/// Zeroing the blink timer shows the cursor after every change. If too many lines render, the
	/// characters of the surplus leading lines are cut from terminalOutput. If wrapping still
	/// leaves too many, the input and then the whole history are cleared in turn.
	/// </summary>
	private void UpdateText() {
		this.inputCursorBlinkTimer = 0;
		JustUpdateCleanText();
		int numberOfRenderedLines = this.cleanText.GetRenderedLinesCount();
		if (numberOfRenderedLines > this.maximumNumberOfLines) {
			// Removes whole leading lines. With 32 lines and a maximum of 30, the length of the
			// first 2 rendered lines is cut. This works because rendered line lengths match the
			// source characters.
			this.terminalOutput = this.terminalOutput.Substring(this.cleanText.GetLengthOfFirstXRenderedLines(numberOfRenderedLines - this.maximumNumberOfLines));
			JustUpdateCleanText();
			if (this.cleanText.GetRenderedLinesCount() > this.maximumNumberOfLines) {
				this.playerInput = "";
				JustUpdateCleanText();
				if (this.cleanText.GetRenderedLinesCount() > this.maximumNumberOfLines) {
					this.terminalOutput = "";
					JustUpdateCleanText();
				}
			}
		}
	}

	private void JustUpdateCleanText() {
		if (this.waitingForInput) {
			// The cursor is placed last so that GetLastActiveGlyph returns it whenever its
			// character is in the font.
			this.cleanText.text = this.terminalOutput + '\n' + this.inputHeader + this.playerInput + this.inputCursor;
		}
		else {
			this.cleanText.text = this.terminalOutput;
		}
		this.cleanText.RenderNewText();
	}

	private void AddPlayerChar(char c) {
		if (this.playerInput.Length >= this.maximumPlayerInputChars) {
			return;
		}
		// Only spaces, newlines and characters the font can draw are stored, and each accepted one
		// re-renders.
		if (c == ' ' || c == '\n' || this.cleanText.cleanFont.GetAlphabetIndexOf(c) >= 0) {
			this.playerInput += c;
			UpdateText();
		}
	}

	private void DelPlayerChars(int count) {
		if (this.playerInput.Length > count) {
			this.playerInput = this.playerInput.Substring(0, this.playerInput.Length - count);
		}
		else {
			this.playerInput = "";
		}
		UpdateText();
	}

	private void SubmitPlayerInput() {
		this.terminalOutput += '\n' + this.inputHeader + this.playerInput;
		print("submitted: " + this.playerInput);
		// A count at least as long as the input empties it.
		DelPlayerChars(1000);
		UpdateText();
	}

	// Use this for initialization
	void Awake () {
		this.cleanText = this.transform.Find("terminaltext").GetComponent<CleanText>();
	}
	
	void Start () {
		// playerKeyboardInput decides whether the terminal starts waiting and claims
		// activeTerminal.
		this.waitingForInput = this.playerKeyboardInput;
		if (this.waitingForInput) {
			ComputerTerminalScript.activeTerminal = this;
		}
		this.terminalOutput = this.initialFirstLine;
		this.playerInput = "";
		UpdateText();
	}

	void OnGUI() {
		if (ComputerTerminalScript.activeTerminal == this && this.waitingForInput) {
			switch (Event.current.type) {
			case EventType.KeyDown:
				switch (Event.current.keyCode) {
				case KeyCode.Backspace:
					DelPlayerChars(1);
					break;
				case KeyCode.Return:
					SubmitPlayerInput();
					break;
				case KeyCode.KeypadEnter:
					SubmitPlayerInput();
					break;
                }
				break;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (this.waitingForInput) {
			if (ComputerTerminalScript.activeTerminal == this) {
				// Input is lowercased before it is checked against the font alphabet.
				string inputString = Input.inputString.ToLower();
                foreach (char c in inputString) {
					// Return and keypad Enter also reach OnGUI, which submits the input.
					if (c != '\n') {
						AddPlayerChar(c);
					}
				}
			}
			GameObject lastGlyph = this.cleanText.GetLastActiveGlyph();
			if (lastGlyph != null) {
				// The timer swings between -period and +period, showing the cursor while the timer
				// is non-negative and hiding it while negative. With a period of 0.6, reaching 0.6
				// sets the timer to -0.6 and hides the glyph, and reaching 0 shows it again,
				// giving 0.6 s on and 0.6 s off.
				if (this.inputCursorBlinkTimer < 0) {
					this.inputCursorBlinkTimer += Time.deltaTime;
					if (this.inputCursorBlinkTimer >= 0) {
						lastGlyph.SetActive(true);
					}
				}
				else {
					this.inputCursorBlinkTimer += Time.deltaTime;
					if (this.inputCursorBlinkTimer >= this.inputCursorBlinkPeriod) {
						this.inputCursorBlinkTimer -= this.inputCursorBlinkPeriod * 2;
						lastGlyph.SetActive(false);
					}
				}
			}
		}
	}
}
