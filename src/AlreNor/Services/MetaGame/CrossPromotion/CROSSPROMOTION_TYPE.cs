/*
 * Lists the cross-promotion placement kinds as named enum values.
 */
namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public enum CROSSPROMOTION_TYPE
    {
        POPUP,
        HUB_FEATURE,
        VIDEO_SQUARE_404_434,
        VIDEO_INTERSTITIAL_320_570,
        BANNER_728_90
    }
}
