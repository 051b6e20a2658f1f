/*
 * The five challenge kinds; ChallengeManager can draw a new challenge of any of them.
 */
namespace Challenges
{
    public enum ChallengeType
    {
        FinishFirst = 0,
        CoinCollect = 1,
        Flip = 2,
        Hit = 3,
        DontDie = 4,
    }
}
