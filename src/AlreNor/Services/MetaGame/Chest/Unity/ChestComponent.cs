using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Chest.Unity
{
    public abstract class ChestComponent : MonoBehaviour
    {
        public UserChest _userChest { get; private set; }

        //========================
        //          INIT
        //========================

        public ChestComponent(UserChest chest)
        {
            Init(chest);
        }

        public virtual void Init(UserChest chest)
        {
            this._userChest = chest;
        }

        //========================
        //         METHODS
        //========================

        public virtual void ActivateChest()
        {
            ChestControllerOffline.ActivateOne(this._userChest);
        }

        public virtual void AccelerateChest()
        {
            ChestControllerOffline.AccelerateOne(this._userChest).Catch(error =>
            {
                ShellLog.Log(ShellLog.LogSource.Shop, error);
            });
        }
    }
}
