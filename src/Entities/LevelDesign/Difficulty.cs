/*
 * Level difficulty tiers, also used as a challenge's unlock requirement.
 */
namespace Entities.LevelDesign
{
    public enum Difficulty
    {
        Easy = 0,
        Medium = 1,
        Hard = 2,
        Chill = 3,
        Finish = 4,
    }
}
