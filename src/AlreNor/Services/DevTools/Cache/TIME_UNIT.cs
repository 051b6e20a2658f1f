/*
 * Time units whose long values are their length in milliseconds; Months counts thirty days.
 */
namespace AlreNor.Services.DevTools.Cache
{
    public enum TIME_UNIT : long
    {
        Milliseconds = 1L,
        Seconds = 1000L,
        Minutes = 60000L,
        Hours = 3600000L,
        Days = 86400000L,
        Months = 2592000000L,
    }
}
