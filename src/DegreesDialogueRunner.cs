/*
 * Loads the Yarn scripts over several frames behind a progress bar, with the player and the world
 * rotator disabled, then runs conversations tied to a source object and its time context.
 * StartSourcedDialogue records the speaker, hands it to the DialogueUI singleton and sets the time
 * context on the variable bank before the base runner starts the RunDialogue override. RunDialogue
 * expands {$...} tokens in each line and option through TextInsertVars before DialogueUI shows
 * them. SetLevelIndex and StopDialogue can end a conversation early, and like a normal ending they
 * reset the time context to -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Yarn.Unity;

public class DegreesDialogueRunner : DialogueRunner
{
    public DegreesPlayer player;
    public LoadyBar loadyBar;

    private GameObject dialogueSource = null;
    private DialogVisuals dialogVisual = null;

    //cache <variable id, time context>
    private static Dictionary<string, int> timeContextLookup;

    /// <summary>
    /// Time context of the most recent sourced dialogue, read by SetLevelIndex; it stays -1 until
    /// one has started.
    /// </summary>
    private int lastDialogueTimeContext = -1;

    /// <summary>
    /// Both the DialogueUI singleton and the variable storage are required; if either is missing,
    /// the error is logged and the scripts are never loaded.
    /// </summary>
    void Start()
    {
        if (DialogueUI.ins == null)
        {
            Debug.LogError("Implementation was not set! Can't run the dialogue!");
            return;
        }

        if (variableStorage == null)
        {
            Debug.LogError("Variable storage was not set! Can't run the dialogue!");
            return;
        }

        StartCoroutine(LoadSourceText());
    }

    /// <summary>
    /// Each non-null source is loaded in its own frame. Progress is set to i / length before each
    /// yield, so four sources report 0, 0.25, 0.5 and 0.75. Null entries are skipped but still
    /// count toward the length. The bar's FinishLoading coroutine is awaited before control returns
    /// to the player.
    /// </summary>
    public IEnumerator LoadSourceText()
    {
        if(player == null)
            Debug.LogError("DegreesDialogueRunner needs a PLAYER object to *disable* while loading.");

        if(loadyBar == null)
            Debug.LogError("DegreesDialogueRunner needs a LOADYBAR object to *animate* while loading.");
        else
            loadyBar.StartLoading();

        //skips frame for loading, disable world rotator/player
        DegreesWorldRotator.ins.enabled = false;
        if (player != null)
            player.enabled = false;

        for (int i = 0; i < sourceText.Length; i++)
        {
            var source = sourceText[i];
            if (source == null)
                continue;

            dialogue.LoadString(source.text, source.name);

            if(loadyBar != null)
                loadyBar.SetLoadProgress(1f * i / sourceText.Length);
            yield return null;
        }

        if(loadyBar != null)
            yield return StartCoroutine(loadyBar.FinishLoading());

        //skips frame for loading, enable world rotator/player
        DegreesWorldRotator.ins.enabled = true;
        if (player != null)
            player.enabled = true;

        HQ.camController.ShakeCamera(new Vector2(50f, 50f), 5f, 0f);
    }

    /// <summary>
    /// Stops a running dialogue whose time context is behind the new level index or more than one
    /// ahead of it; a context of -1 never triggers this. For level index 3, contexts 3 and 4 keep
    /// running while 1 or 5 stop.
    /// </summary>
    public void SetLevelIndex(int levelIndex)
    {
        if (isDialogueRunning
            && ((0 <= lastDialogueTimeContext && lastDialogueTimeContext < levelIndex)
            || lastDialogueTimeContext > levelIndex + 1))
        {
            StopDialogue();
        }
    }

    public void StopDialogue()
    {
        if (isDialogueRunning)
        {
            // This is started on the DialogueUI component, so the UI close-down coroutine belongs
            // to that object and not to this runner being stopped.
            DialogueUI.ins.StartCoroutine(DialogueUI.ins.DialogueComplete());

            isDialogueRunning = false;
            Stop();

            (variableStorage as DegreesVarBank).SetTimeContext(-1);
        }
    }

    /// <summary>
    /// Order matters here. dialogVisual is stored before StartDialogue because RunDialogue reads
    /// it. The time context is set on the variable bank, which must be a DegreesVarBank for this
    /// cast, before any node runs.
    /// </summary>
    public void StartSourcedDialogue(string startNode, GameObject sourceObject)
    {
        int timeContext = DegreesLevelManager.ins.GetTimeContext(sourceObject);
        lastDialogueTimeContext = timeContext;

        dialogueSource = sourceObject;
        DialogueUI.ins.talkerObject = sourceObject;
        dialogVisual = sourceObject.GetComponent<DialogVisuals>();

        (variableStorage as DegreesVarBank).SetTimeContext(timeContext);

        StartDialogue(startNode, sourceObject);
    }

    public GameObject GetDialogueSource()
    {
        return dialogueSource;
    }

    /// <summary>
    /// Run a conversation, starting from the node named 'startNode'.
	/// If 'startNode' is not provided, we will instead look for and
	/// run the node named "Start".
	/// </summary>
	/// <returns>A coroutine which yields the sequence of
	/// <see cref="Yarn.Dialogue.RunnerResult"/> instances.</returns>
	internal override IEnumerator RunDialogue (string startNode = "Start")
    {
        // The dialogue is marked running at the start of the coroutine, so SetLevelIndex and
        // StopDialogue see it for the whole conversation.
        isDialogueRunning = true;

        if(dialogVisual != null)
            dialogVisual.DialogStarted(dialogVisual.targetLocalRot);

        yield return StartCoroutine(DialogueUI.ins.DialogueStarted());

        // Get lines, options and commands from the Dialogue object,
        // one at a time.
        foreach (var step in dialogue.Run(startNode))
        {
            // Handle the result
            if (step is Yarn.Dialogue.LineResult)
            {
                // Variables are expanded before DialogueUI receives the line, so the typewriter
                // reveal works on the final text.
                var lineResult = step as Yarn.Dialogue.LineResult;
                lineResult.line.text = TextInsertVars(lineResult.line.text);
                yield return StartCoroutine(DialogueUI.ins.RunLine(lineResult.line, dialogVisual));
            }
            else if (step is Yarn.Dialogue.OptionSetResult)
            {
                var optionSetResult = step as Yarn.Dialogue.OptionSetResult;
                int optionCount = optionSetResult.options.options.Count;
                for (int i = 0; i < optionCount; i++)
                {
                    // Each entry of the options list is replaced with its expanded text before the
                    // list is passed to RunOptions.
                    optionSetResult.options.options[i] = TextInsertVars(optionSetResult.options.options[i]);
                }
                yield return StartCoroutine(DialogueUI.ins.RunOptions(optionSetResult.options, optionSetResult.setSelectedOptionDelegate));
            }
            else if (step is Yarn.Dialogue.CommandResult)
            {
                var commandResult = step as Yarn.Dialogue.CommandResult;

                // Attempt to dispatch the command to the command dispatch method
                var didFindLocalCommand = DispatchCommand(commandResult.command.text);

                if (didFindLocalCommand == false)
                {
                    // Native DialogueUI didn't find this command; hand it to the dialogue UI delegate
                    yield return StartCoroutine(DialogueUI.ins.RunCommand(commandResult.command));
                }
            }
            else if (step is Yarn.Dialogue.NodeCompleteResult)
            {
                var nodeResult = step as Yarn.Dialogue.NodeCompleteResult;
                yield return StartCoroutine(DialogueUI.ins.NodeComplete(nodeResult.nextNode));
            }
        }

        yield return StartCoroutine(DialogueUI.ins.DialogueComplete());

        (variableStorage as DegreesVarBank).SetTimeContext(-1);

        isDialogueRunning = false;
	}

    /// <summary>
    /// First turns literal backslash-n sequences into newlines, then replaces each {$name} token.
    /// Names starting with $_ map to fixed phrases, and any other name is read from the variable
    /// storage as a string. For "You have {$gold} coins" the varname is "$gold", and every
    /// "{$gold}" in the text is replaced at once. An unclosed token logs an error and stops further
    /// substitution.
    /// </summary>
    private string TextInsertVars(string text)
    {
        text = text.Replace("\\n", "\n");

        for(int iVar = text.IndexOf("{$"); iVar >= 0;
            iVar = text.IndexOf("{$", iVar + 1))
        {
            var endline = text.IndexOf('}', iVar + 1);
            if (endline < 0)
            {
                Debug.LogError("Yarn parse error: '" + text.Substring(iVar) +
                    "' is never closed (needs } in the same line)");
                break;
            }

            var varname = text.Substring(iVar + 1, endline - iVar - 1);
            string value;
            if (varname.StartsWith("$_"))
            {
                switch (varname)
                {
                    case "$_skip":
                        value = "I've heard this before.";
                        break;
                    case "$_listen":
                        value = "Keep listening.";
                        break;
                    default:
                        value = " ...unknown $_ variable '" + varname + "'... ";
                        break;
                }
            }
            else
            {
                value = variableStorage.GetValue(varname).AsString;
            }
            text = text.Replace("{" + varname + "}", value);
        }

        return text;
    }
}
