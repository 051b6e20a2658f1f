/*
 * Splits sounds into two kinds, Music and FX, as enum values.
 */
namespace AlreNor.Services.GameTools.Sound.models
{
    public enum SoundType
    {
        Music,
        FX,
    }
}
