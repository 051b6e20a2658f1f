/*
 * Lists the spawn law kinds, RANDOM_PROBA and LEVEL, as selectable values.
 */
namespace AlreNor.Services.GameTools.PatternSpawner
{
    public enum LAW_TYPE
    {
        RANDOM_PROBA,
        LEVEL,
    }
}
