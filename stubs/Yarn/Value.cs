// A small working replacement of the Yarn Spinner dialogue engine, written from this project's
// callers: the value held by a Yarn variable.
using System.Globalization;

namespace Yarn
{
    /// <summary>
    /// A string, number or bool. Text that spells a number or a bool reads as that number or bool,
    /// so "0" is false and "2.6" is 2.6. The empty value (NULL, or default) reads "", 0 and false.
    /// </summary>
    public struct Value
    {
        internal enum Type { Null, Number, String, Bool }

        public static readonly Value NULL = default(Value);

        internal readonly Type type;
        readonly float number;
        readonly string text;
        readonly bool flag;

        public Value(string text)
        {
            type = text == null ? Type.Null : Type.String;
            this.text = text;
            number = 0f;
            flag = false;
        }

        public Value(float number)
        {
            type = Type.Number;
            this.number = number;
            text = null;
            flag = false;
        }

        internal Value(bool flag)
        {
            type = Type.Bool;
            this.flag = flag;
            number = 0f;
            text = null;
        }

        public string AsString
        {
            get
            {
                switch (type)
                {
                    case Type.Number: return number.ToString(CultureInfo.InvariantCulture);
                    case Type.String: return text;
                    case Type.Bool: return flag.ToString();
                    default: return string.Empty;
                }
            }
        }

        public float AsNumber
        {
            get
            {
                switch (type)
                {
                    case Type.Number: return number;
                    case Type.Bool: return flag ? 1f : 0f;
                    case Type.String:
                        float n;
                        bool b;
                        if (TryNumber(text, out n)) return n;
                        if (bool.TryParse(text.Trim(), out b)) return b ? 1f : 0f;
                        return 0f;
                    default: return 0f;
                }
            }
        }

        public bool AsBool
        {
            get
            {
                switch (type)
                {
                    case Type.Number: return number != 0f && !float.IsNaN(number);
                    case Type.Bool: return flag;
                    case Type.String:
                        float n;
                        bool b;
                        if (TryNumber(text, out n)) return n != 0f;
                        if (bool.TryParse(text.Trim(), out b)) return b;
                        return text.Length > 0;
                    default: return false;
                }
            }
        }

        /// <summary>True for a number, or for text that spells a number.</summary>
        internal bool IsNumeric
        {
            get
            {
                float n;
                return type == Type.Number || (type == Type.String && TryNumber(text, out n));
            }
        }

        static bool TryNumber(string s, out float n)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n) && float.IsFinite(n);
        }
    }
}
