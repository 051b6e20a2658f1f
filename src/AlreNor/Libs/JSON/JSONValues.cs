/*
 * Defines the leaf nodes of the JSON tree: string, number, boolean and the shared null. Each one
 * reports its kind through Tag, converts through the As* properties it overrides, and writes its
 * JSON form through WriteTo. Equals accepts a node of the same type with the same value, and also
 * the matching plain C# value.
 */
using System.Globalization;
using System.Text;

namespace AlreNor.Libs.JSON
{
    internal sealed class JSONString : JSONNode
    {
        private readonly string _value;

        internal JSONString(string value)
        {
            _value = value;
        }

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.String; }
        }

        public override string AsString
        {
            get { return _value; }
        }

        public override double AsDouble
        {
            get
            {
                double n;
                // Parses with the invariant culture; text that is not a number gives 0, so "abc"
                // and "0" read the same.
                return double.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : 0;
            }
        }

        public override bool AsBool
        {
            get
            {
                bool b;
                // bool.TryParse accepts "true" or "false" in any letter case; any other text falls
                // back to the number, so "2" is true while "abc" and "0" are false.
                return bool.TryParse(_value, out b) ? b : AsDouble != 0;
            }
        }

        /// <summary>
        /// The raw text, without quotes or escapes; WriteTo gives the quoted JSON form.
        /// </summary>
        public override string Stringified
        {
            get { return _value; }
        }

        internal override string Text
        {
            get { return _value; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            WriteString(builder, _value);
        }

        internal static void WriteString(StringBuilder builder, string s)
        {
            builder.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }

        /// <summary>
        /// A plain string with the same text counts as equal, as does another JSONString; both
        /// comparisons are ordinal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is string s)
                return s == _value;
            JSONString other = obj as JSONString;
            return !ReferenceEquals(other, null) && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }

    internal sealed class JSONNumber : JSONNode
    {
        private readonly double _value;

        internal JSONNumber(double value)
        {
            _value = value;
        }

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.Number; }
        }

        public override double AsDouble
        {
            get { return _value; }
        }

        /// <summary>
        /// Any non-zero value is true, negatives included, and so is NaN, since NaN != 0.
        /// </summary>
        public override bool AsBool
        {
            get { return _value != 0; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append(FormatNumber(_value));
        }

        public override bool Equals(object obj)
        {
            // Plain int, long and float values are widened to double before comparing, so a node
            // holding 3 equals 3, 3L and 3.0f.
            if (obj is int i)
                return i == _value;
            if (obj is long l)
                return l == _value;
            if (obj is double d)
                return d == _value;
            if (obj is float f)
                return f == _value;
            JSONNumber other = obj as JSONNumber;
            return !ReferenceEquals(other, null) && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }

    internal sealed class JSONBool : JSONNode
    {
        private readonly bool _value;

        internal JSONBool(bool value)
        {
            _value = value;
        }

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.Boolean; }
        }

        public override double AsDouble
        {
            // true reads as 1 and false as 0.
            get { return _value ? 1 : 0; }
        }

        public override bool AsBool
        {
            get { return _value; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append(_value ? "true" : "false");
        }

        public override bool Equals(object obj)
        {
            if (obj is bool b)
                return b == _value;
            JSONBool other = obj as JSONBool;
            return !ReferenceEquals(other, null) && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }

    /// <summary>JSON null, also what a missing key or index reads as.</summary>
    internal sealed class JSONNull : JSONNode
    {
        /// <summary>
        /// The constructor is private, so every null node built in a tree is this one object.
        /// </summary>
        internal static readonly JSONNull Instance = new JSONNull();

        private JSONNull()
        {
        }

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.NullValue; }
        }

        internal override bool IsNullNode
        {
            get { return true; }
        }

        internal override string Text
        {
            // Null, not the word "null", unlike JSONString, whose Text is its raw value.
            get { return null; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append("null");
        }

        public override bool Equals(object obj)
        {
            // Among these four node types, only this one is equal to C# null.
            return obj == null || obj is JSONNull;
        }

        public override int GetHashCode()
        {
            // A constant hash agrees with Equals, since only one instance exists.
            return 0;
        }
    }
}
