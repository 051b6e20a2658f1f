/*
 * Names of the five special level modes, numbered from zero.
 */
namespace LevelDesign.SpecialModes
{
    public enum Mode
    {
        Big = 0,
        Moon = 1,
        MegaJump = 2,
        BigHead = 3,
        GoPro = 4,
    }
}
