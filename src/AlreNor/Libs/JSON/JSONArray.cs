using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// JSON array. It keeps the very nodes it is given (JSON-based class instances included).
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.Array; }
        }

        /// <summary>Get: the element, or the null node out of range. Set: replaces the element, or appends out of range.</summary>
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : JSONNull.Instance; }
            set
            {
                if (index >= 0 && index < _items.Count)
                    _items[index] = value ?? JSONNull.Instance;
                else
                    Add(value);
            }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override JSONArray AsArray
        {
            get { return this; }
        }

        public IEnumerable<JSONNode> Children
        {
            get { return _items; }
        }

        /// <summary>Appends the node (a null value is stored as JSON null).</summary>
        public void Add(JSONNode item)
        {
            _items.Add(item ?? JSONNull.Instance);
        }

        public void Remove(int index)
        {
            _items.RemoveAt(index);
        }

        /// <summary>True when an element is that string.</summary>
        public bool Contains(string value)
        {
            foreach (JSONNode item in _items)
            {
                if (item.Equals(value))
                    return true;
            }
            return false;
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                _items[i].WriteTo(builder);
            }
            builder.Append(']');
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
