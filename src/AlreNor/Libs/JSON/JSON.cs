namespace AlreNor.Libs.JSON
{
    public static class JSON
    {
        /// <summary>Reads JSON text. Returns null for empty text, throws FormatException on malformed text.</summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
