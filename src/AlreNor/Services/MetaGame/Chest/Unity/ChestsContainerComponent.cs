/*
 * On Start, builds one view for each chest from ChestControllerOffline.GetMine() by instantiating
 * ChestPrefab under ChestsContainer and passing the chest to the instance's script.
 */
using System;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Chest.Unity
{
    public abstract class ChestsContainerComponent : MonoBehaviour
    {
        public GameObject ChestsContainer;
        public GameObject ChestPrefab;

        void Start()
        {
            // A missing prefab stops Start before any chest view is created.
            if (ChestPrefab == null)
            {
                throw new Exception("Chest Prefab was not defined");
            }
            foreach (UserChest chest in ChestControllerOffline.GetMine().UserChests)
            {
                this.InitChest(chest);
            }
        }

        protected virtual void InitChest(UserChest chest)
        {
            GameObject chestView = Instantiate(ChestPrefab, ChestsContainer.transform);
            chestView.SetActive(true);
            Shell.Template.Chests.UserChests.CustomChestComponent chestViewScript = chestView.GetComponent<Shell.Template.Chests.UserChests.CustomChestComponent>();
            // The script is looked up on the instance root only; throwing here ends the loop in
            // Start, so later chests get no view.
            if (chestViewScript == null)
            {
                throw new Exception("The Chest Prefab does not have a ChestComponent script attached");

            }
            chestViewScript.Init(chest);
        }
    }
}
