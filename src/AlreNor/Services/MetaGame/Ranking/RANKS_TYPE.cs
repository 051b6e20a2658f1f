/*
 * Selects which players a ranking covers: friends, global, or both mixed.
 */
namespace AlreNor.Services.MetaGame.Ranking
{
    public enum RANKS_TYPE
    {
        FRIENDS,
        GLOBAL,
        MIXED
    }
}
