using System.Globalization;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// Base of every JSON value: objects, arrays, strings, numbers, booleans, null and the JSON-based classes.
    /// A missing key or index reads as the null node, which equals null and converts to null, 0 and false.
    /// </summary>
    public abstract class JSONNode
    {
        internal abstract JSONNODE_TYPE Tag { get; }

        internal abstract void WriteTo(StringBuilder builder);

        public virtual JSONNode this[string key]
        {
            get { return JSONNull.Instance; }
            set { throw new System.InvalidOperationException("A " + Tag + " node has no keys."); }
        }

        public virtual JSONNode this[int index]
        {
            get { return JSONNull.Instance; }
            set { throw new System.InvalidOperationException("A " + Tag + " node has no elements."); }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual JSONObject AsObject
        {
            get { return null; }
        }

        public virtual JSONArray AsArray
        {
            get { return null; }
        }

        /// <summary>The text of a string node; null for any other node.</summary>
        public virtual string AsString
        {
            get { return null; }
        }

        public virtual double AsDouble
        {
            get { return 0; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public virtual bool AsBool
        {
            get { return false; }
        }

        public bool IsArray
        {
            get { return Tag == JSONNODE_TYPE.Array; }
        }

        public bool IsObject
        {
            get { return Tag == JSONNODE_TYPE.Object; }
        }

        /// <summary>The raw text of a string node, the JSON text of any other node (a form field's value).</summary>
        public virtual string Stringified
        {
            get { return ToJSONText(); }
        }

        /// <summary>Value text used by the string conversion: raw text of a string, JSON text otherwise, null for null.</summary>
        internal virtual string Text
        {
            get { return ToJSONText(); }
        }

        internal virtual bool IsNullNode
        {
            get { return false; }
        }

        internal string ToJSONText()
        {
            var builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        /// <summary>JSON text of the node, readable back by Parse.</summary>
        public override string ToString()
        {
            return ToJSONText();
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aIsNull = ReferenceEquals(a, null) || a.IsNullNode;
            JSONNode bNode = b as JSONNode;
            bool bIsNull = b == null || (!ReferenceEquals(bNode, null) && bNode.IsNullNode);
            if (aIsNull || bIsNull)
                return aIsNull && bIsNull;
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? null : new JSONString(s);
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(long n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONBool(b);
        }

        public static implicit operator string(JSONNode d)
        {
            return ReferenceEquals(d, null) ? null : d.Text;
        }

        public static implicit operator int(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0 : d.AsInt;
        }

        public static implicit operator long(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0 : (long)d.AsDouble;
        }

        public static implicit operator double(JSONNode d)
        {
            return ReferenceEquals(d, null) ? 0 : d.AsDouble;
        }

        public static implicit operator bool(JSONNode d)
        {
            return !ReferenceEquals(d, null) && d.AsBool;
        }

        /// <summary>Reads JSON text. Returns null for empty text, throws FormatException on malformed text.</summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONReader.Read(aJSON);
        }

        /// <summary>The node of a value: nodes themselves, strings, numbers and booleans; null for anything else.</summary>
        public static JSONNode FromObject(object obj)
        {
            if (obj is JSONNode node)
                return node;
            if (obj is string s)
                return s;
            if (obj is int i)
                return i;
            if (obj is long l)
                return l;
            if (obj is double d)
                return d;
            if (obj is float f)
                return f;
            if (obj is bool b)
                return b;
            return null;
        }

        internal static string FormatNumber(double n)
        {
            if (n == System.Math.Floor(n) && System.Math.Abs(n) < 9e18)
                return ((long)n).ToString(CultureInfo.InvariantCulture);
            return n.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
