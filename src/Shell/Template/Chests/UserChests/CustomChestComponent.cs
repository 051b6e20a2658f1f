using AlreNor.Services.MetaGame.Chest;
using AlreNor.Services.MetaGame.Chest.Unity;

namespace Shell.Template.Chests.UserChests
{
    /// <summary>
    /// The chest prefab's script: holds the user chest that ChestsContainerComponent hands it; its
    /// buttons call ActivateChest / AccelerateChest.
    /// </summary>
    public class CustomChestComponent : ChestComponent
    {
        public CustomChestComponent(UserChest chest) : base(chest)
        {
        }
    }
}
