// A small working replacement of the Yarn Spinner dialogue engine, written from this project's
// callers: loads nodes written in Yarn's text format and runs them one result at a time.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Yarn
{
    /// <summary>
    /// Loads nodes ("title: Name" header lines, "---", body, "===") and runs them. A body line is
    /// one of: text; &lt;&lt;set $v to expr&gt;&gt; (or "= expr"); &lt;&lt;if expr&gt;&gt;,
    /// &lt;&lt;elseif expr&gt;&gt;, &lt;&lt;else&gt;&gt;, &lt;&lt;endif&gt;&gt;; &lt;&lt;stop&gt;&gt;;
    /// any other &lt;&lt;command&gt;&gt;; [[text|Node]] options, offered together when the node ends;
    /// [[Node]], which jumps to Node right there; blank lines and // comments are skipped.
    /// </summary>
    public class Dialogue
    {
        public abstract class RunnerResult { }

        public class LineResult : RunnerResult
        {
            public Line line;
            public LineResult(string text) { line = new Line(text); }
        }

        public class CommandResult : RunnerResult
        {
            public Command command;
            public CommandResult(string text) { command = new Command(text); }
        }

        public class OptionSetResult : RunnerResult
        {
            public Options options;
            public OptionChooser setSelectedOptionDelegate;

            public OptionSetResult(List<string> options, OptionChooser setSelectedOptionDelegate)
            {
                this.options = new Options(options);
                this.setSelectedOptionDelegate = setSelectedOptionDelegate;
            }
        }

        /// <summary>Sent as each node ends; nextNode is null when the run ends with it.</summary>
        public class NodeCompleteResult : RunnerResult
        {
            public string nextNode;
            public NodeCompleteResult(string nextNode) { this.nextNode = nextNode; }
        }

        enum Op { Line, Command, Set, Option, Goto, JumpIfFalse, Jump, Stop }

        /// <summary>
        /// Line and Command hold their text in a; Set the variable in a and the expression in b;
        /// Option its text in a and node in b; Goto the node in a; JumpIfFalse the condition in b.
        /// </summary>
        class Instruction
        {
            public Op op;
            public string a, b;
            public int target;
        }

        /// <summary>An open if: the jump still waiting for its target, and the jumps to endif.</summary>
        class IfBlock
        {
            public int pending = -1;
            public List<int> ends = new List<int>();
        }

        readonly VariableStorage storage;
        readonly Dictionary<string, List<Instruction>> nodes = new Dictionary<string, List<Instruction>>();
        int runId;

        public Dialogue(VariableStorage variableStorage)
        {
            storage = variableStorage;
        }

        /// <summary>Adds every node in the text; a node named again replaces the earlier one.</summary>
        public void LoadString(string text, string fileName = "<input>")
        {
            string title = null;
            List<string> body = null;
            foreach (var raw in text.Replace("\r\n", "\n").Split('\n', '\r'))
            {
                string line = raw.Trim();
                if (body == null)
                {
                    var m = Regex.Match(line, @"^title\s*:(.*)$");
                    if (m.Success)
                        title = m.Groups[1].Value.Trim();
                    else if (line == "---")
                        body = new List<string>();
                }
                else if (line == "===")
                {
                    AddNode(title, body, fileName);
                    title = null;
                    body = null;
                }
                else
                {
                    body.Add(line);
                }
            }
            if (body != null)
                AddNode(title, body, fileName);
        }

        void AddNode(string title, List<string> body, string fileName)
        {
            if (string.IsNullOrEmpty(title))
            {
                UnityEngine.Debug.LogError("Yarn: a node in '" + fileName + "' has no title; it was skipped.");
                return;
            }
            if (nodes.ContainsKey(title))
                UnityEngine.Debug.LogError("Yarn: node '" + title + "' in '" + fileName + "' is defined twice.");
            nodes[title] = Compile(body, title);
        }

        List<Instruction> Compile(List<string> body, string title)
        {
            var code = new List<Instruction>();
            var ifs = new Stack<IfBlock>();
            Action<Op, string, string> emit = (op, a, b) => code.Add(new Instruction { op = op, a = a, b = b });

            foreach (var line in body)
            {
                if (line.Length == 0 || line.StartsWith("//"))
                    continue;

                if (line.StartsWith("<<") && line.EndsWith(">>") && line.Length >= 4)
                {
                    string inner = line.Substring(2, line.Length - 4).Trim();
                    var parts = inner.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    string word = parts.Length > 0 ? parts[0] : "";
                    string rest = parts.Length > 1 ? parts[1].Trim() : "";
                    if (word == "else" && rest.StartsWith("if ")) // "else if" spelled as two words
                    {
                        word = "elseif";
                        rest = rest.Substring(3).Trim();
                    }

                    switch (word)
                    {
                        case "set":
                            var m = Regex.Match(rest, @"^(\$\w+)\s*(?:to\b|=)\s*(.+)$");
                            if (m.Success)
                                emit(Op.Set, m.Groups[1].Value, m.Groups[2].Value);
                            else
                                UnityEngine.Debug.LogError("Yarn: can't read '" + line + "' in node '" + title + "'.");
                            break;
                        case "if":
                            ifs.Push(new IfBlock { pending = code.Count });
                            emit(Op.JumpIfFalse, null, rest);
                            break;
                        case "elseif":
                        case "else":
                            if (ifs.Count == 0 || ifs.Peek().pending < 0)
                            {
                                UnityEngine.Debug.LogError("Yarn: '" + line + "' has no <<if>> before it in node '" + title + "'.");
                                break;
                            }
                            var block = ifs.Peek();
                            block.ends.Add(code.Count);
                            emit(Op.Jump, null, null);
                            code[block.pending].target = code.Count;
                            block.pending = -1;
                            if (word == "elseif")
                            {
                                block.pending = code.Count;
                                emit(Op.JumpIfFalse, null, rest);
                            }
                            break;
                        case "endif":
                            if (ifs.Count == 0)
                                UnityEngine.Debug.LogError("Yarn: '" + line + "' has no <<if>> before it in node '" + title + "'.");
                            else
                                CloseIf(ifs.Pop(), code);
                            break;
                        case "stop":
                            emit(Op.Stop, null, null);
                            break;
                        default:
                            emit(Op.Command, inner, null);
                            break;
                    }
                }
                else if (line.StartsWith("[["))
                {
                    foreach (Match link in Regex.Matches(line, @"\[\[(.*?)\]\]"))
                    {
                        string s = link.Groups[1].Value;
                        int bar = s.LastIndexOf('|');
                        if (bar < 0)
                            emit(Op.Goto, s.Trim(), null);
                        else
                            emit(Op.Option, s.Substring(0, bar).Trim(), s.Substring(bar + 1).Trim());
                    }
                }
                else
                {
                    // Any other line, including one starting with "->", is sent as plain text
                    // here, while Yarn Spinner reads "->" lines as shortcut options.
                    emit(Op.Line, line, null);
                }
            }

            while (ifs.Count > 0)
            {
                UnityEngine.Debug.LogError("Yarn: an <<if>> in node '" + title + "' has no <<endif>>.");
                CloseIf(ifs.Pop(), code);
            }
            return code;
        }

        static void CloseIf(IfBlock block, List<Instruction> code)
        {
            if (block.pending >= 0)
                code[block.pending].target = code.Count;
            foreach (int i in block.ends)
                code[i].target = code.Count;
        }

        /// <summary>
        /// Runs from startNode. A new run, or Stop(), ends any run still going. An unknown node
        /// logs an error and ends the run.
        /// </summary>
        public IEnumerable<RunnerResult> Run(string startNode = "Start")
        {
            int id = ++runId;
            string nodeName = startNode;
            while (nodeName != null)
            {
                List<Instruction> code;
                if (!nodes.TryGetValue(nodeName, out code))
                {
                    UnityEngine.Debug.LogError("Yarn: no node named '" + nodeName + "'.");
                    yield break;
                }

                var optionTexts = new List<string>();
                var optionNodes = new List<string>();
                string next = null;
                bool stop = false;
                for (int pc = 0; pc < code.Count && next == null && !stop; pc++)
                {
                    var ins = code[pc];
                    switch (ins.op)
                    {
                        case Op.Line:
                            yield return new LineResult(ins.a);
                            break;
                        case Op.Command:
                            yield return new CommandResult(ins.a);
                            break;
                        case Op.Set:
                            Value value;
                            if (TryEvaluate(ins.b, nodeName, out value))
                                storage.SetValue(ins.a, value);
                            break;
                        case Op.Option:
                            optionTexts.Add(ins.a);
                            optionNodes.Add(ins.b);
                            break;
                        case Op.Goto:
                            next = ins.a;
                            break;
                        case Op.JumpIfFalse:
                            Value condition;
                            TryEvaluate(ins.b, nodeName, out condition);
                            if (!condition.AsBool)
                                pc = ins.target - 1;
                            break;
                        case Op.Jump:
                            pc = ins.target - 1;
                            break;
                        case Op.Stop:
                            stop = true;
                            break;
                    }
                    if (id != runId)
                        yield break;
                }

                if (next == null && !stop && optionTexts.Count > 0)
                {
                    int selected = -1;
                    yield return new OptionSetResult(optionTexts, i => selected = i);
                    if (id != runId)
                        yield break;
                    if (selected < 0 || selected >= optionNodes.Count)
                    {
                        UnityEngine.Debug.LogError("Yarn: no option was chosen in node '" + nodeName + "'.");
                        yield break;
                    }
                    next = optionNodes[selected];
                }

                yield return new NodeCompleteResult(next);
                if (id != runId)
                    yield break;
                nodeName = next;
            }
        }

        /// <summary>Ends the run in progress; it yields nothing more.</summary>
        public void Stop()
        {
            runId++;
        }

        bool TryEvaluate(string expression, string nodeName, out Value value)
        {
            try
            {
                value = Expression.Evaluate(expression, storage);
                return true;
            }
            catch (FormatException e)
            {
                UnityEngine.Debug.LogError("Yarn: can't evaluate '" + expression + "' in node '" + nodeName + "': " + e.Message);
                value = Value.NULL;
                return false;
            }
        }
    }
}
