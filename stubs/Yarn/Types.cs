// A small working replacement of the Yarn Spinner dialogue engine, written from this project's
// callers: what a run hands out, and where variables live.
using System.Collections.Generic;

namespace Yarn
{
    /// <summary>A line of text to show.</summary>
    public class Line
    {
        public string text;

        public Line(string text = null)
        {
            this.text = text;
        }
    }

    /// <summary>The texts of the options to offer, in order.</summary>
    public class Options
    {
        public List<string> options;

        public Options(List<string> options = null)
        {
            this.options = options ?? new List<string>();
        }
    }

    /// <summary>The text inside a &lt;&lt;command&gt;&gt;, e.g. "SHAKE Camera big".</summary>
    public class Command
    {
        public string text;

        public Command(string text = null)
        {
            this.text = text;
        }
    }

    /// <summary>Called with the index of the chosen option.</summary>
    public delegate void OptionChooser(int selectedOptionIndex);

    /// <summary>Variables, keyed by their name with its '$', e.g. "$gold".</summary>
    public interface VariableStorage
    {
        Value GetValue(string variableName);
        void SetValue(string variableName, Value value);
    }
}
