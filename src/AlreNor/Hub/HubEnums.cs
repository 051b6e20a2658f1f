/*
 * Enums for the hub's orientation choice and its three pages.
 */
namespace AlreNor.Hub
{
    internal enum HUB_CHOOSED
    {
        LANDSCAPE = 0,
        PORTRAIT = 1,
    }

    internal enum PAGE_ENUM
    {
        RANKS = 0,
        APPS = 1,
        PROFILE = 2,
    }
}
