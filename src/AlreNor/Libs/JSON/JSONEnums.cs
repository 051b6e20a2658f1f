/*
 * Enums for JSON node kinds, numbered from one, and for compact or indented text output.
 */
namespace AlreNor.Libs.JSON
{
    public enum JSONNODE_TYPE
    {
        Array = 1,
        Object = 2,
        String = 3,
        Number = 4,
        NullValue = 5,
        Boolean = 6,
        None = 7,
        Binary = 8,
    }

    public enum JSON_TEXTMODE
    {
        Compact = 0,
        Indent = 1,
    }
}
