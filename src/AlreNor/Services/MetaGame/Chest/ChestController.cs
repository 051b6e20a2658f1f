/*
 * Exposes the cache key for stored player chests and inherits every offline chest operation.
 */
namespace AlreNor.Services.MetaGame.Chest
{
    public class ChestController : ChestControllerOffline
    {
        public static string CACHE_KEY = "MY_CHESTS";
    }
}
