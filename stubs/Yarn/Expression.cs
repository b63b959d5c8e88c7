// A small working replacement of the Yarn Spinner dialogue engine, written from this project's
// callers: evaluates the expressions of <<if>> and <<set>>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Yarn
{
    /// <summary>
    /// Evaluates an expression over numbers, "quoted strings", true/false/null and $variables.
    /// Loosest first: or (||), and (&amp;&amp;), is/==/eq and !=/neq, &lt; &gt; &lt;= &gt;= (lt gt
    /// lte gte), + -, * / %, then not (!) and unary minus. Malformed text throws FormatException.
    /// </summary>
    internal class Expression
    {
        readonly List<string> tokens;
        readonly VariableStorage storage;
        int pos;

        Expression(string text, VariableStorage storage)
        {
            tokens = Tokenize(text);
            this.storage = storage;
        }

        public static Value Evaluate(string text, VariableStorage storage)
        {
            var e = new Expression(text, storage);
            var result = e.Or();
            if (e.pos < e.tokens.Count)
                throw new FormatException("unexpected '" + e.tokens[e.pos] + "'");
            return result;
        }

        string Peek { get { return pos < tokens.Count ? tokens[pos] : null; } }

        bool Accept(params string[] ops)
        {
            if (Array.IndexOf(ops, Peek) < 0)
                return false;
            pos++;
            return true;
        }

        /// <summary>
        /// There is no xor or ^ level in this stub, so Yarn Spinner's exclusive or reaches Primary
        /// and throws FormatException.
        /// </summary>
        Value Or()
        {
            var left = And();
            while (Accept("or", "||"))
            {
                var right = And();
                left = new Value(left.AsBool || right.AsBool);
            }
            return left;
        }

        Value And()
        {
            var left = Equality();
            while (Accept("and", "&&"))
            {
                var right = Equality();
                left = new Value(left.AsBool && right.AsBool);
            }
            return left;
        }

        Value Equality()
        {
            var left = Relation();
            while (true)
            {
                if (Accept("is", "==", "eq"))
                    left = new Value(AreEqual(left, Relation()));
                else if (Accept("!=", "neq"))
                    left = new Value(!AreEqual(left, Relation()));
                else
                    return left;
            }
        }

        Value Relation()
        {
            var left = Sum();
            while (true)
            {
                string op = Peek;
                if (!Accept("<", "lt", ">", "gt", "<=", "lte", ">=", "gte"))
                    return left;
                float a = left.AsNumber, b = Sum().AsNumber;
                switch (op)
                {
                    case "<": case "lt": left = new Value(a < b); break;
                    case ">": case "gt": left = new Value(a > b); break;
                    case "<=": case "lte": left = new Value(a <= b); break;
                    default: left = new Value(a >= b); break;
                }
            }
        }

        Value Sum()
        {
            var left = Product();
            while (true)
            {
                if (Accept("+"))
                {
                    var right = Product();
                    // Text that is not a number joins; anything else adds, so "2" + 1 is 3.
                    bool join = (left.type == Value.Type.String && !left.IsNumeric)
                        || (right.type == Value.Type.String && !right.IsNumeric);
                    left = join ? new Value(left.AsString + right.AsString)
                        : new Value(left.AsNumber + right.AsNumber);
                }
                else if (Accept("-"))
                    left = new Value(left.AsNumber - Product().AsNumber);
                else
                    return left;
            }
        }

        Value Product()
        {
            var left = Unary();
            while (true)
            {
                if (Accept("*"))
                    left = new Value(left.AsNumber * Unary().AsNumber);
                else if (Accept("/"))
                    left = new Value(left.AsNumber / Unary().AsNumber);
                else if (Accept("%"))
                    left = new Value(left.AsNumber % Unary().AsNumber);
                else
                    return left;
            }
        }

        Value Unary()
        {
            if (Accept("not", "!"))
                return new Value(!Unary().AsBool);
            if (Accept("-"))
                return new Value(-Unary().AsNumber);
            return Primary();
        }

        Value Primary()
        {
            string t = Peek;
            if (t == null)
                throw new FormatException("expression ends too soon");
            pos++;
            if (t == "(")
            {
                var inner = Or();
                if (!Accept(")"))
                    throw new FormatException("missing ')'");
                return inner;
            }
            if (t[0] == '"')
                return new Value(t.Substring(1));
            if (t[0] == '$')
                return storage.GetValue(t);
            if (char.IsDigit(t[0]) || t[0] == '.')
                return new Value(float.Parse(t, CultureInfo.InvariantCulture));
            // Function calls, which Yarn Spinner allows in expressions, fall through to the
            // FormatException below in this stub.
            switch (t)
            {
                case "true": return new Value(true);
                case "false": return new Value(false);
                case "null": return Value.NULL;
            }
            throw new FormatException("unexpected '" + t + "'");
        }

        /// <summary>
        /// A bool on either side compares as bools, then a number (or a number read from text)
        /// compares as numbers, else as text; an unset value reads "", 0 or false to match.
        /// </summary>
        static bool AreEqual(Value a, Value b)
        {
            if (a.type == Value.Type.Bool || b.type == Value.Type.Bool)
                return a.AsBool == b.AsBool;
            bool numeric = a.type == Value.Type.Number || b.type == Value.Type.Number;
            if (numeric && (a.IsNumeric || a.type == Value.Type.Null) && (b.IsNumeric || b.type == Value.Type.Null))
                return a.AsNumber == b.AsNumber;
            return a.AsString == b.AsString;
        }

        /// <summary>A string token keeps its opening quote and loses its closing one.</summary>
        static List<string> Tokenize(string s)
        {
            var result = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '"')
                {
                    var sb = new StringBuilder("\"");
                    for (i++; i < s.Length && s[i] != '"'; i++)
                    {
                        if (s[i] == '\\' && i + 1 < s.Length)
                            i++;
                        sb.Append(s[i]);
                    }
                    if (i >= s.Length)
                        throw new FormatException("unclosed string");
                    i++;
                    result.Add(sb.ToString());
                }
                else if (char.IsLetterOrDigit(c) || c == '$' || c == '_' || c == '.')
                {
                    int start = i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '$' || s[i] == '_' || s[i] == '.'))
                        i++;
                    result.Add(s.Substring(start, i - start));
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                    bool pair = two == "==" || two == "!=" || two == "<=" || two == ">=" || two == "&&" || two == "||";
                    result.Add(pair ? two : c.ToString());
                    i += pair ? 2 : 1;
                }
            }
            return result;
        }
    }
}
