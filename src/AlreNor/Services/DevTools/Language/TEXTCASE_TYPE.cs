/*
 * Chooses whether text keeps its original case or becomes upper or lower case.
 */
namespace AlreNor.Services.DevTools.Language
{
    public enum TEXTCASE_TYPE
    {
        ORIGINAL_CASE = 0,
        UPPER_CASE = 1,
        LOWER_CASE = 2,
    }
}
