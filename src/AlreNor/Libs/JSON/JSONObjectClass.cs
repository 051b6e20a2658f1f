namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A JSON-based class that keeps the object it was read from as it is (Data).
    /// </summary>
    public class JSONObjectClass : JSONBasedClass
    {
        public JSONObject Data { get; private set; }

        public override void Init(JSONObject json)
        {
            Data = json;
        }

        public override JSONObject ToJSON()
        {
            return Data;
        }
    }
}
