/*
 * Presents Yarn dialogue in a speech bubble that follows the speaking object, and is reached
 * through the static ins set in Awake. The runner sets talkerObject, then calls DialogueStarted,
 * then RunLine or RunOptions for each step, then DialogueComplete. RunLine reveals text one
 * character at a time, with pauses written as delay characters and a key press that hurries the
 * reveal. RunOptions fills buttons and polls keys through OptionsControls. A chosen button plays a
 * short lift animation, then the chooser delegate is invoked and cleared, which ends the options
 * wait. Update eases the bubble, name tag and options panel toward their targets every frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using Yarn;
using Yarn.Unity;
using System.Text;

public class DialogueUI : DialogueUIBehaviour
{
    public static DialogueUI ins;

    [HideInInspector]
    public bool inDialog;
    /// <summary>
    /// Follows inDialog one frame later, because it is set only after DialogueStarted or
    /// DialogueComplete has yielded once.
    /// </summary>
    [HideInInspector]
    public bool inDialogLastFrame;
    [HideInInspector]
    public bool inOptions;

    [Header("Dialog Container")]
    public RectTransform dialogContainer;
    public RectTransform dcTopLeft;
    public RectTransform dcTopRight;
    Canvas canvas;

    [Header("Main Parts")]
    public TextMeshProUGUI lineTMP;
    public GameObject continuePrompt;

    [Header("Follow")]
    public GameObject playerObject;
    public GameObject talkerObject;
    [HideInInspector]
    public DialogVisuals talkerVisual;

    [Header("Name Display")]
    public RectTransform nameTextContainer;
    public TextMeshProUGUI nameTMP;
    /// <summary>
    /// Index 0 is the hidden position. Index 1 is the revealed one, used when nameRevealed is set
    /// and a name is present.
    /// </summary>
    public int[] nameContainerYPlacements;
    public bool nameRevealed = false;

    /// <summary>
    /// Chooser for the current option set. It is non-null while RunOptions waits, and setting it to
    /// null after a choice ends that wait.
    /// </summary>
    OptionChooser SetSelectedOption;

    [Header("Options")]
    public RectTransform optionsParent;
    /// <summary>
    /// Indexed by optionsBeingShown, so it needs an entry for zero and for every option count up to
    /// the number of buttons.
    /// </summary>
    public float[] optionsParentYPlacements;
    int optionsBeingShown;
    public List<Button> optionButtons;
    public AnimationCurve selectButtonCurve;

    [Header("Dismiss")]
    public RectTransform dismissContainer;
    public RectTransform gameControlsContainer;

    bool setOptionWaiting;
    IEnumerator optionCoroutine;

    [Header("Text Displaying")]
    [Tooltip("How quickly to show the text, in seconds per character")]
    public float textSpeed = 0.025f;
    public float waitDelay = 0.1f; //pausing time is this multiplied by number of '`'s

    public char delayChar = '`';

    public string buttonBakObjectName = string.Empty; //what object in the button is the back, which don't get the 'selecting lift' anim?

    /// <summary>
    /// Maps each shown button's index to its Yarn option index; emptied whenever options close or
    /// selection is stopped.
    /// </summary>
    Dictionary<int, int> selectOptionDeferral = new Dictionary<int, int>();

    /// <summary>
    /// The singleton is assigned here, so DialogueUI.ins is null until this component has awakened.
    /// </summary>
    void Awake()
    {
        ins = this;

        // Start by hiding the container, line and option buttons
        if (dialogContainer != null)
        {
            dialogContainer.gameObject.SetActive(false);
            canvas = dialogContainer.GetComponentInParent<Canvas>();
        }

        lineTMP.text = string.Empty;

        foreach (var button in optionButtons)
        {
            button.gameObject.SetActive(false);
        }

        if (continuePrompt != null)
        {
            continuePrompt.SetActive(false);
        }
    }

    void Update()
    {
        if(talkerObject == null)
        {
            talkerObject = playerObject;
        }

        Vector2 playerScreenPos = Camera.main.WorldToScreenPoint(playerObject.transform.position);
        Vector2 talkerScreenPos = Camera.main.WorldToScreenPoint(talkerObject.transform.position);
        Vector2 screenPosDiff = playerScreenPos - talkerScreenPos;

        // render order God help me
        Vector3 hightDiff = talkerObject.transform.position - playerObject.transform.position;
        // The bubble is pulled back toward the player by a quarter of the height difference, split
        // along the talker's up and right axes, then raised 62.5 units along its own up before
        // easing there.
        var offsetUp = Vector3.Dot(hightDiff * 0.25f, talkerObject.transform.up) * talkerObject.transform.up;
        var offsetRight = Vector3.Dot(hightDiff * 0.25f, talkerObject.transform.right) * talkerObject.transform.right;
        dialogContainer.position = HQ.EaseVector2(dialogContainer.position, talkerObject.transform.position - offsetUp - offsetRight + dialogContainer.transform.up * 62.5f, 6f, 0.5f);

        var localPos = dialogContainer.localPosition;
        localPos.z = 0f; //z sorting sucks lol!!
        dialogContainer.localPosition = localPos;

        if (talkerVisual != null)
        {
            // When the speaker has DialogVisuals, the bubble keeps the rotation that visual had at
            // dialogue start relative to its parent, instead of following the speaker's current
            // rotation.
            dialogContainer.transform.rotation = talkerVisual.dialogStartingLocalRot * talkerVisual.transform.parent.rotation;
        }
        else
        {
            dialogContainer.transform.rotation = talkerObject.transform.rotation;
        }

        // The options panel slides to the Y stored for the current number of shown options, which
        // is slot 0 when none are shown.
        optionsParent.anchoredPosition = HQ.EaseVector2(optionsParent.anchoredPosition, new Vector2(optionsParent.anchoredPosition.x, optionsParentYPlacements[optionsBeingShown]), 15f, 1.5f);

        localPos = optionsParent.localPosition;
        localPos.z = 0f; //z sorting sucks lol!!
        optionsParent.localPosition = localPos;

        nameTextContainer.anchoredPosition = HQ.EaseVector2(nameTextContainer.anchoredPosition,
            new Vector2(nameTextContainer.anchoredPosition.x, nameContainerYPlacements[nameRevealed && nameTMP.text != string.Empty ? 1 : 0]), 8f, 1.5f, Time.deltaTime);

        localPos = nameTextContainer.localPosition;
        localPos.z = 0f; //z sorting sucks lol!!
        nameTextContainer.localPosition = localPos;
    }

    /// <summary>
    /// Dialogue input and timers pause while the game menu is open; with no menu instance, dialogue
    /// always proceeds.
    /// </summary>
    public bool CanContinueDialog()
    {
        return DegreesGameMenu.ins == null || !DegreesGameMenu.ins.isOpen;
    }

    /// <summary>
    /// A line such as "Guard: Hello" is split at its first colon, putting "Guard" in the name tag
    /// and "Hello" in the bubble. A line with no colon keeps the previous name.
    /// </summary>
    public override IEnumerator RunLine(Line line, DialogVisuals dialogVisual)
    {
        string lineText = line.text;

        int indexOfColon = lineText.IndexOf(':');
        if (indexOfColon != -1)
        {
            nameTMP.text = lineText.Substring(0, indexOfColon);
            lineText = lineText.Substring(indexOfColon + 1).Trim (' ');
        }

        // Show the text
        if (textSpeed > 0.0f)
        {
            // Display the line one character at a time

            List<int> delays = new List<int>();

            var stringBuilder = new StringBuilder();
            // delays[k] counts the delay characters that follow the k-th visible character. For
            // "Hi``there" the two marks come after "Hi", so delays[2] is 2, and the reveal waits 2
            // * waitDelay (0.2 seconds at the default) with two characters shown.
            delays.Add(0);

            bool intag = false;
            int index = 0;
            foreach (char character in lineText)
            {
                if (character != delayChar)
                {
                    stringBuilder.Append(character);
                }

                // Characters from '<' to '>' form rich-text tags, so they neither advance index
                // nor collect delays.
                if (intag || character == '<')
                {
                    intag = character != '>';
                }
                else if (character == delayChar)
                {
                    delays[index]++;
                }
                else if (character != delayChar)
                {
                    index++;
                    delays.Add(0);
                }
            }

            lineTMP.text = stringBuilder.ToString();
            lineTMP.ForceMeshUpdate();

            int characterCount = lineTMP.textInfo.characterCount;

            bool hurried = false;

            index = 0;
            for (index = 0; index <= characterCount; index++) //rubric notes to makeup dumb unity display quirks at end of lines
            {
                char currentCharacter;

                if (index >= 0 && index < characterCount)
                {
                    currentCharacter = lineTMP.textInfo.characterInfo[index].character;
                }
                else
                {
                    currentCharacter = ' ';
                }

                if(dialogVisual != null)
                {
                    // Mouth motion and sound trigger only every charsPerRotation and
                    // charsPerSpeakingSound characters. A letter's zito value drives both, and any
                    // other character, including the space used on the final step, rotates back to
                    // 0.
                    bool doRotate = index % dialogVisual.GetSpeechSettings().charsPerRotation == 0;
                    bool doSpkSnd = index % dialogVisual.GetSpeechSettings().charsPerSpeakingSound == 0;
                    if(doRotate || doSpkSnd)
                    {
                        float rotValue = 0;

                        if (Char.IsLetter(currentCharacter))
                        {
                            float zito = dialogVisual.CharToZito(currentCharacter);

                            if (doRotate)
                            {
                                rotValue = dialogVisual.GetSpeechSettings().animationCurve.Evaluate(zito);
                            }

                            if(doSpkSnd && talkerVisual != null)
                            {
                                var speakingSound = talkerVisual.GetSpeechSettings().speakingSound;
                                if(speakingSound != null)
                                {
                                    MultiClipPlayer.ins.StopAll(speakingSound);
                                    // Pitch is 0.9 plus 0.2 times zito, so a zito of 0.5 plays at
                                    // 1.0. The previous clip is stopped first so the sounds do not
                                    // stack.
                                    MultiClipPlayer.ins.PlayPitched(speakingSound, .9f + .2f * zito, 1);
                                }
                            }
                        }

                        dialogVisual.SetRotation(rotValue);
                    }
                }

                // Setting the visible count before waiting means the delay for position k is spent
                // with exactly k characters showing.
                lineTMP.maxVisibleCharacters = index;

                // A position with no delay marks uses textSpeed, so pauses replace the normal
                // per-character time instead of adding to it.
                var textDelay = delays[index] <= 0 ? textSpeed : delays[index] * waitDelay;

                float timer = 0.0f;
                while (timer < textDelay)
                {
                    if(CanContinueDialog()
                        && (HQ.controls.playerDown.IsDown()
                        || HQ.controls.dialog1.IsDown()
                        || HQ.controls.dialog2.IsDown()
                        || HQ.controls.dialog3.IsDown()))
                    {
                        // Hurrying reveals the whole line and yields once before leaving both
                        // loops, so the wait for the continue key begins on a later frame than
                        // this press.
                        lineTMP.maxVisibleCharacters = characterCount;
                        yield return null;
                        hurried = true; // HURRY UP AND WAIT
                        break;
                    }

                    // While the menu is open this loop only yields, and those frames are never
                    // added to timer, so paused time does not shorten the delay.
                    while (!CanContinueDialog())
                    {
                        yield return null;
                    }

                    yield return null;

                    timer += Time.deltaTime;
                }

                if (hurried)
                    break;
            }
        }
        else
        {
            // Display the line immediately if textSpeed == 0
            lineTMP.text = lineText.Replace(delayChar.ToString(), string.Empty);
        }

        // Show the 'press any key' prompt when done, if we have one
        if (continuePrompt != null)
            continuePrompt.SetActive(true);

        // Continuing needs the menu closed and then the playerDown control; the dialog keys that
        // hurry the reveal do not advance the line.
        while (!CanContinueDialog())
        {
            yield return null;
        }

        // Wait for any user input
        while (!HQ.controls.playerDown.IsDown())
        {
            yield return null;
        }

        yield return null;

        // Hide the text and prompt
        if (continuePrompt != null)
            continuePrompt.SetActive(false);
    }

    /// <summary>
    /// Asking for more options than there are buttons logs an error and returns without calling the
    /// chooser.
    /// </summary>
    public override IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser)
    {
        if (optionsCollection.options.Count > optionButtons.Count)
        {
            Debug.LogError("There are more options to present than there arebuttons to present them in. This will cause problems.");
            yield break;
        }

        inOptions = true;

        selectOptionDeferral.Clear();

        optionsBeingShown = optionsCollection.options.Count;

        // Display each option in a button, and make it visible
        int optionIndex = 0;
        // Options fill the last buttons in the list, so with three buttons, two options use
        // buttons 1 and 2; the deferral map records which option each button stands for.
        int optionButtonIndex = optionButtons.Count - optionsCollection.options.Count;
        foreach (var optionString in optionsCollection.options)
        {
            optionButtons[optionButtonIndex].gameObject.SetActive(true);

            // Each button needs children named "Text" and "Option #". Delay characters are
            // removed, and options are numbered from 1.
            optionButtons[optionButtonIndex].transform.FindChild("Text").GetComponent<TextMeshProUGUI>().text = optionString.Replace("`", string.Empty);
            optionButtons[optionButtonIndex].transform.FindChild("Option #").GetComponent<TextMeshProUGUI>().text = (optionIndex + 1) + ".";

            //we need to deny this selection if dialog isnt even being left so it doesnt override the existing dialog?
            selectOptionDeferral.Add(optionButtonIndex, optionIndex);
            optionButtonIndex++;


            optionIndex++;
        }

        //dont instant select the option because, guhh, the player might be firing the same shoot key as the option?

        yield return new WaitForSeconds(0.15f);

        // The chooser is stored only after the short wait. The loop then polls keys every frame,
        // skipping frames while the menu is open, until SetOption_IEnum clears the chooser.
        SetSelectedOption = optionChooser;

        while(SetSelectedOption != null)
        {
            while (!CanContinueDialog())
            {
                yield return null;
            }

            OptionsControls();

            yield return null;
        }

        optionsBeingShown = 0;

        // Hide all the buttons
        foreach (var button in optionButtons)
        {
            button.gameObject.SetActive(false);
        }

        selectOptionDeferral.Clear();
        inOptions = false;
    }

    /// <summary>
    /// Only one selection coroutine runs at a time; a call made while one is in progress is
    /// ignored.
    /// </summary>
    public void SetOption(int selectedOption)
    {
        if (optionCoroutine == null)
        {
            optionCoroutine = SetOption_IEnum(selectedOption);
            StartCoroutine(optionCoroutine);
        }
    }

    /// <summary>
    /// Cancels any pending choice: the map is emptied, the waiting flag is dropped and the
    /// selection coroutine is stopped, so no chooser call can follow.
    /// </summary>
    public void StopOptionSelect()
    {
        selectOptionDeferral.Clear();
        setOptionWaiting = false;

        if (optionCoroutine != null)
        {
            StopCoroutine(optionCoroutine);
            optionCoroutine = null;
        }
    }

    /// <summary>
    /// The lift animation plays before the choice is sent. The chooser receives the Yarn option
    /// index looked up from the button index. If the map was cleared in the meantime, nothing is
    /// sent.
    /// </summary>
    IEnumerator SetOption_IEnum(int selectedOption)
    {
        if (!setOptionWaiting)
        {
            setOptionWaiting = true;
            yield return StartCoroutine(SelectDialogOptionAnim(selectedOption));

            if (selectOptionDeferral.ContainsKey(selectedOption))
            {
                SetSelectedOption.Invoke(selectOptionDeferral[selectedOption]);
                SetSelectedOption = null;
                setOptionWaiting = false;
            }
        }

        optionCoroutine = null;
    }

    /// <summary>
    /// Lifts each child of the chosen button by selectButtonCurve over 0.25 seconds, except the
    /// child named buttonBakObjectName, then restores the Y positions recorded at the start. The
    /// camera gets a small downward smack as the lift begins.
    /// </summary>
    IEnumerator SelectDialogOptionAnim(int selectedOption)
    {
        float duration = 0.25f;

        bool goUpAtEnd = false;
        float endWait = 0f;

        var selectedOptionButton = optionButtons[selectedOption];

        var originalYPositions = new List<float>();
        for (int i = 0; i < selectedOptionButton.transform.childCount; i++)
        {
            originalYPositions
                .Add(selectedOptionButton.transform.GetChild(i).transform.localPosition.y);
        }

        //first curve should be up

        HQ.camController.SmackCamera(new Vector2(0f, -0.50f), 0f, 0f);

        float timer = 0f;
        while (timer < duration)
        {
            for (int i = 0; i < selectedOptionButton.transform.childCount; i++)
            {
                if (selectedOptionButton.transform.GetChild(i).name != buttonBakObjectName)
                {
                    selectedOptionButton.transform.GetChild(i).transform.localPosition = new Vector3(
                        selectedOptionButton.transform.GetChild(i).transform.localPosition.x,
                        originalYPositions[i] + selectButtonCurve.Evaluate(timer / duration),
                        selectedOptionButton.transform.GetChild(i).transform.localPosition.z
                    );
                }
            }

            yield return null;
            timer += Time.deltaTime;
        }

        if(!goUpAtEnd && endWait != 0f)
        {
            yield return new WaitForSeconds(endWait);
        }

        for (int i = 0; i < selectedOptionButton.transform.childCount; i++)
        {
            if (selectedOptionButton.transform.GetChild(i).name != buttonBakObjectName)
            {
                selectedOptionButton.transform.GetChild(i).transform.localPosition = new Vector3(
                    selectedOptionButton.transform.GetChild(i).transform.localPosition.x,
                    originalYPositions[i],
                    selectedOptionButton.transform.GetChild(i).transform.localPosition.z
                );
            }
        }

        if(goUpAtEnd && endWait != 0f)
        {
            yield return new WaitForSeconds(endWait);
        }
    }

    public override IEnumerator RunCommand(Command command)
    {
        // "Perform" the command
        Debug.Log("Command: " + command.text);

        yield break;
    }

    /// <summary>
    /// Snaps the bubble to the speaker and resets the name tag and options panel to slot 0 instead
    /// of easing them, so a new conversation does not slide in from the previous one's place.
    /// talkerObject must be set before this runs.
    /// </summary>
    public override IEnumerator DialogueStarted()
    {
        inDialog = true;

        talkerVisual = talkerObject.GetComponent<DialogVisuals>();

        // Clear any existing line of text but do not turn off this.gameObject
        lineTMP.text = string.Empty;

        if (continuePrompt != null)
            continuePrompt.SetActive(false);

        dialogContainer.position = talkerObject.transform.position;

        var localPos = dialogContainer.localPosition;
        localPos.z = 0f; //z sorting sucks lol!!
        dialogContainer.localPosition = localPos;

        nameTextContainer.anchoredPosition = new Vector2(nameTextContainer.anchoredPosition.x, nameContainerYPlacements[0]);

        localPos = nameTextContainer.localPosition;
        localPos.z = 0f; //z sorting sucks lol!!
        nameTextContainer.localPosition = localPos;

        optionsParent.anchoredPosition = new Vector2(optionsParent.anchoredPosition.x, optionsParentYPlacements[0]);

        localPos = optionsParent.localPosition;
        localPos.z = 0f; //z sorting sucks lol!!
        optionsParent.localPosition = localPos;

        optionsBeingShown = 0;
        // Hide all the buttons
        foreach (var button in optionButtons)
        {
            button.gameObject.SetActive(false);
        }

        // Show the text

        if (dialogContainer != null)
            dialogContainer.gameObject.SetActive(true);

        if (gameControlsContainer != null)
            gameControlsContainer.gameObject.SetActive(false);

        yield return null;

        inDialogLastFrame = true;
        yield break;
    }

    /// <summary>
    /// Cancels any option selection in progress before hiding the bubble, tells the speaker's
    /// visuals that the dialogue ended, and drops talkerVisual.
    /// </summary>
    public override IEnumerator DialogueComplete()
    {
        inDialog = false;

        StopOptionSelect();

        if(talkerVisual != null)
        {
            talkerVisual.DialogEnded();
            talkerVisual = null;
        }

        // Hide the text and prompt
        if (dialogContainer != null)
            dialogContainer.gameObject.SetActive(false);

        if (gameControlsContainer != null)
            gameControlsContainer.gameObject.SetActive(true);

        yield return null;

        inDialogLastFrame = false;
        yield break;
    }

    /// <summary>
    /// Keys map to button indices, not option numbers. The indices match the slots RunOptions fills
    /// when three buttons are assigned: one option sits in slot 2, two use slots 1 and 2, and three
    /// use 0 to 2. In each case dialog1 picks the first option shown.
    /// </summary>
    void OptionsControls()
    {
        if (selectOptionDeferral.Count == 1)
        {
            if (HQ.controls.dialog1.IsDown() && selectOptionDeferral.Count > 0)
            {
                SetOption(2);
            }
        }
        else if (selectOptionDeferral.Count == 2)
        {
            if (HQ.controls.dialog1.IsDown())
            {
                SetOption(1);
            }
            else if (HQ.controls.dialog2.IsDown())
            {
                SetOption(2);
            }
        }
        else if (selectOptionDeferral.Count == 3)
        {
            if (HQ.controls.dialog1.IsDown())
            {
                SetOption(0);
            }
            else if (HQ.controls.dialog2.IsDown())
            {
                SetOption(1);
            }
            else if (HQ.controls.dialog3.IsDown())
            {
                SetOption(2);
            }
        }
    }
}
