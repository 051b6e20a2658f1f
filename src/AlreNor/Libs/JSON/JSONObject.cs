/*
 * Holds each key twice: a list gives the order that WriteTo and enumeration walk, and a dictionary
 * gives lookup by key. Add and Remove keep the two in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// JSON object: keys in insertion order. Adding a key that is there replaces its value in place.
    /// </summary>
    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        /// <summary>
        /// Must always hold the same keys as _values, since Add and Remove are the only writers and
        /// WriteTo reads _values through this list.
        /// </summary>
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, JSONNode> _values = new Dictionary<string, JSONNode>();

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.Object; }
        }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode value;
                // A missing key gives the shared null node rather than a C# null, so a chained
                // read such as obj["a"]["b"] does not throw.
                return _values.TryGetValue(key, out value) ? value : JSONNull.Instance;
            }
            set { Add(key, value); }
        }

        /// <summary>The value at this position in insertion order.</summary>
        public override JSONNode this[int index]
        {
            // There is no setter here, so assigning by position falls back to the base setter and
            // throws InvalidOperationException.
            get { return index >= 0 && index < _keys.Count ? _values[_keys[index]] : JSONNull.Instance; }
        }

        public override int Count
        {
            get { return _keys.Count; }
        }

        public override JSONObject AsObject
        {
            get { return this; }
        }

        public IEnumerable<string> Keys
        {
            // A read-only view, so callers cannot add keys to the list without adding them to
            // _values.
            get { return _keys.AsReadOnly(); }
        }

        /// <summary>Puts the value under the key (a null value is stored as JSON null) and returns this object.</summary>
        public JSONObject Add(string key, JSONNode value)
        {
            // The list grows only for a new key, so the first position is kept: Add("a",1),
            // Add("b",2), Add("a",3) writes {"a":3,"b":2}.
            if (!_values.ContainsKey(key))
                _keys.Add(key);
            _values[key] = value ?? JSONNull.Instance;
            return this;
        }

        public JSONObject Accumulate(string key, JSONNode value)
        {
            return Add(key, value);
        }

        /// <summary>Puts the value unless it is null.</summary>
        public JSONObject SafeAccumulate(string key, JSONNode value)
        {
            // The overloaded != treats the null node as null, so JSON null values are skipped as
            // well as C# null.
            if (value != null)
                Add(key, value);
            return this;
        }

        public bool Has(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Remove(string key)
        {
            // The list is touched only when the key existed, so removing an absent key changes
            // nothing.
            if (_values.Remove(key))
                _keys.Remove(key);
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            for (int i = 0; i < _keys.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                JSONString.WriteString(builder, _keys[i]);
                builder.Append(':');
                _values[_keys[i]].WriteTo(builder);
            }
            builder.Append('}');
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (string key in _keys)
                yield return new KeyValuePair<string, JSONNode>(key, _values[key]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
