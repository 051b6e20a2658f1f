/*
 * Keeps the player's owned chests, read from and written to the "user_chests" key, and caches the
 * whole list after every change. Adding is asynchronous: each chest first waits for a slot check
 * that compares the current count with nbSlots from the selected application's chests module
 * config.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using RSG;

namespace AlreNor.Services.MetaGame.Chest
{
    public class UserChestsSlot : JSONBasedClass
    {
        public List<UserChest> UserChests { get; private set; }

        public UserChestsSlot()
        {
            this.UserChests = new List<UserChest>();
        }

        public UserChestsSlot(JSONObject json)
        {
            Init(json);
        }

        public override void Init(JSONObject json)
        {
            // Without a "user_chests" key the list keeps whatever value it already had.
            if (json.Has("user_chests"))
            {
                this.UserChests = json["user_chests"].AsArray.ConvertIntoList<UserChest>();
            }
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("user_chests", this.UserChests.ConvertIntoJSONArray<UserChest>());
            return json;
        }

        public void Save()
        {
            // The whole slot object, not a single chest, is cached under
            // ChestController.CACHE_KEY.
            DataCache.CacheOne(ChestController.CACHE_KEY, this);
        }

        public void AddChests(ChestProduct chestProduct, int quantity = 1)
        {
            AddChest(chestProduct, quantity);
        }

        private void AddChest(ChestProduct chestProduct, int quantity)
        {
            if (quantity == 0)
            {
                return;
            }
            // Chests are added one at a time: each check asks for a single free slot, then the
            // method calls itself with one less, so with 2 free slots and quantity 3, two chests
            // are added and the third check logs that slots are full and stops.
            CheckAuthorizedToAddChest(1).Then(authorizedToAddChest =>
            {
                if (authorizedToAddChest)
                {
                    // Each added chest is a new UserChest built from the product's JSON and
                    // category.
                    UserChest userChest = new UserChest(chestProduct.ToJSON(), chestProduct.Category);
                    this.UserChests.Add(userChest);
                    this.Save();
                    quantity--;
                    AddChest(chestProduct, quantity);
                }
            });
        }

        public void RemoveChest(UserChest chestProduct)
        {
            if (this.UserChests.Contains(chestProduct))
            {
                this.UserChests.Remove(chestProduct);
                this.Save();
            }
        }

        public IPromise<bool> CheckAuthorizedToAddChest(int quantity)
        {
            return GetNbSlot().Then((nbSlot) =>
            {
                // Example: 3 chests, 4 slots and quantity 1 give 4 <= 4, so adding is allowed.
                if (this.UserChests.Count + quantity <= nbSlot)
                {
                    return Promise<bool>.Resolved(true);
                }

                ShellLog.Log(ShellLog.LogSource.Shop, "Your slots are full");
                return Promise<bool>.Resolved(false);
            });
        }

        public IPromise<int> GetNbSlot()
        {
            return ApplicationController.GetSelectedApplication().Then((app) =>
            {
                return Promise<int>.Resolved(app.ModulesConfig["chests"]["nbSlots"].AsInt);
            });
        }

        public void ActivateOneUserChest(UserChest userChest)
        {
            userChest.SetActivatedAt(-1);
            this.Save();
        }
    }
}
