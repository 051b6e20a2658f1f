using System.Text;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A class read from a JSONObject (Init) and written back as one (ToJSON). As a node it stands for its ToJSON():
    /// that is what it writes wherever it sits, and what AsObject gives.
    /// </summary>
    public abstract class JSONBasedClass : JSONNode
    {
        public abstract void Init(JSONObject json);

        /// <summary>Init with the key the object had in its dictionary.</summary>
        public virtual void Init(JSONObject json, string id)
        {
            Init(json);
        }

        public abstract JSONObject ToJSON();

        /// <summary>The value under that key in the object's JSON (none for the default key).</summary>
        public virtual string GetPageIndex(string pageIndexKey = "")
        {
            JSONObject json = ToJSON();
            return ReferenceEquals(json, null) ? null : (string)json[pageIndexKey];
        }

        public virtual bool IsSame(JSONBasedClass other)
        {
            return ReferenceEquals(this, other);
        }

        /// <summary>Takes the values of the other object; true when something changed.</summary>
        public virtual bool Update(JSONBasedClass other)
        {
            return false;
        }

        internal override JSONNODE_TYPE Tag
        {
            get { return JSONNODE_TYPE.None; }
        }

        public override JSONObject AsObject
        {
            get { return ToJSON(); }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            JSONObject json = ToJSON();
            if (ReferenceEquals(json, null))
                builder.Append("null");
            else
                json.WriteTo(builder);
        }
    }
}
