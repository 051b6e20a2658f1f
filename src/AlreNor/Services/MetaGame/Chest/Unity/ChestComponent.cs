/*
 * Base Unity behaviour for one chest view: it keeps the UserChest it shows and hands activate and
 * accelerate requests for that chest to ChestControllerOffline.
 */
using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Chest.Unity
{
    public abstract class ChestComponent : MonoBehaviour
    {
        public UserChest UserChest { get; private set; }

        //========================
        //          INIT
        //========================

        public ChestComponent(UserChest chest)
        {
            Init(chest);
        }

        /// <summary>
        /// Overrides should call this base so UserChest is set before ActivateChest or
        /// AccelerateChest runs.
        /// </summary>
        public virtual void Init(UserChest chest)
        {
            this.UserChest = chest;
        }

        //========================
        //         METHODS
        //========================

        public virtual void ActivateChest()
        {
            ChestControllerOffline.ActivateOne(this.UserChest);
        }

        public virtual void AccelerateChest()
        {
            // A failed acceleration is only written to the shop log and is not passed back to the
            // caller.
            ChestControllerOffline.AccelerateOne(this.UserChest).Catch(error =>
            {
                ShellLog.Log(ShellLog.LogSource.Shop, error);
            });
        }
    }
}
