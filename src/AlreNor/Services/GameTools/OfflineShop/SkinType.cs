/*
 * Shop skin categories. None is -1 so Basic starts at zero, and Custom1 to Custom9 follow Premium
 * as generic slots.
 */
namespace AlreNor.Services.GameTools.OfflineShop
{
    public enum SkinType
    {
        None = -1,
        Basic = 0,
        Rewarded = 1,
        Social = 2,
        Premium = 3,
        Custom1 = 4,
        Custom2 = 5,
        Custom3 = 6,
        Custom4 = 7,
        Custom5 = 8,
        Custom6 = 9,
        Custom7 = 10,
        Custom8 = 11,
        Custom9 = 12,
    }
}
