// A small working replacement of the Unity side of the Yarn Spinner dialogue engine, written from
// this project's callers: the component that holds the dialogue and runs it as a coroutine.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>Marks a method that a &lt;&lt;NAME object args...&gt;&gt; command calls.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class YarnCommandAttribute : Attribute
    {
        public string commandString { get; private set; }

        public YarnCommandAttribute(string commandString)
        {
            this.commandString = commandString;
        }
    }

    /// <summary>
    /// Holds the dialogue and its variable storage. A subclass says how a run is shown by
    /// overriding RunDialogue.
    /// </summary>
    public abstract class DialogueRunner : MonoBehaviour
    {
        public TextAsset[] sourceText = new TextAsset[0];
        public VariableStorageBehaviour variableStorage;

        Dialogue _dialogue;

        /// <summary>Made on first use, over variableStorage as it is then.</summary>
        public Dialogue dialogue
        {
            get
            {
                if (_dialogue == null)
                    _dialogue = new Dialogue(variableStorage);
                return _dialogue;
            }
        }

        public bool isDialogueRunning { get; protected set; }

        /// <summary>
        /// Stops whatever this runner is running (a dialogue in progress is cut off without
        /// DialogueComplete) and starts RunDialogue(startNode) as a coroutine.
        /// </summary>
        public void StartDialogue(string startNode, GameObject sourceObject)
        {
            StopAllCoroutines();
            dialogue.Stop();
            StartCoroutine(RunDialogue(startNode));
        }

        /// <summary>Ends the run and every coroutine of this runner, without telling the UI.</summary>
        public void Stop()
        {
            isDialogueRunning = false;
            dialogue.Stop();
            StopAllCoroutines();
        }

        /// <summary>
        /// Runs "NAME object args...": on the active GameObject named object, calls the first
        /// public method marked [YarnCommand("NAME")] on any of its MonoBehaviours that takes as
        /// many strings as there are args. True if one was called.
        /// </summary>
        public bool DispatchCommand(string command)
        {
            var words = command.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
                return false;
            var target = GameObject.Find(words[1]);
            if (target == null)
                return false;

            object[] args = words.Skip(2).Cast<object>().ToArray();
            foreach (var component in target.GetComponents<MonoBehaviour>())
            {
                foreach (var method in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var parameters = method.GetParameters();
                    if (parameters.Length != args.Length
                        || parameters.Any(p => p.ParameterType != typeof(string))
                        || !method.GetCustomAttributes<YarnCommandAttribute>(true).Any(a => a.commandString == words[0]))
                        continue;
                    try
                    {
                        method.Invoke(component, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>Runs a conversation from startNode; the subclass drives the UI.</summary>
        internal abstract IEnumerator RunDialogue(string startNode = "Start");
    }

    /// <summary>Shows what a dialogue run hands out. Each step is a coroutine.</summary>
    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public abstract IEnumerator RunLine(Line line, DialogVisuals dialogVisual);

        public abstract IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser);

        public abstract IEnumerator RunCommand(Command command);

        public virtual IEnumerator DialogueStarted()
        {
            yield break;
        }

        public virtual IEnumerator DialogueComplete()
        {
            yield break;
        }

        public virtual IEnumerator NodeComplete(string nextNode)
        {
            yield break;
        }
    }

    /// <summary>A component that keeps the dialogue's variables.</summary>
    public abstract class VariableStorageBehaviour : MonoBehaviour, VariableStorage
    {
        public abstract Value GetValue(string variableName);

        public abstract void SetValue(string variableName, Value value);
    }
}
