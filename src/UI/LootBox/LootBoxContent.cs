/*
 * On Awake, builds the skin shop category from the JSON in the "test" resource and rewards either
 * one random unowned skin or money. A rewarded skin is unlocked and made current through ShopMenu,
 * shown under skinParent as a still, posed model, and sent to analytics. When no skin is left to
 * win, the money prefab is spawned and five times the maximum upgrade price is credited.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Player;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using NaughtyAttributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UI.Shop;
using UI.Upgrade;
using UnityEngine;

namespace UI.LootBox
{
    public class LootBoxContent : MonoBehaviour
    {
        [SerializeField] private Transform skinParent;
        [SerializeField] private bool debug;

        [ShowIf(nameof(debug))] public string debugSkinId = "default";

        [SerializeField] private GameObject moneyPrefab;

        void Awake()
        {
            JObject json = (JObject)JsonConvert.DeserializeObject((Resources.Load("test") as TextAsset).text);
            if (json != null)
            {
                ShopCategory category = new ShopCategory(json);
                CategoryLoaded(category);
            }
        }

        private static string DetermineRandomSkin(ShopCategory skins)
        {
            // Locked means not owned; an empty result leaves the empty id, which CategoryLoaded
            // treats as the money case.
            List<ShopProduct> lockedSkins = skins.Products
                .Select(kv => kv.Value)
                .ToList()
                .FindAll(p => !p.IsOwned);

            string skinId = string.Empty;

            if (lockedSkins.Count != 0)
            {
                skinId = lockedSkins.RandomElement().ProductId;
            }

            return skinId;
        }

        private void CategoryLoaded(ShopCategory skins)
        {
            string skinId = DetermineRandomSkin(skins);

            if (string.IsNullOrEmpty(skinId))
            {
                SpawnMoney();
                UpgradeMenu.StaticCollect(UpgradeMenu.maxUpgradePrice * 5);
            }
            else
            {
                ShopMenu.UnlockSkin(skinId);
                SpawnSkin(skinId, skins);
                AnalyticsCenter.SendEvent("Unlock skin " + skinId,
                    AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
                    AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            }
        }

        private void SpawnSkin(string skinId, ShopCategory skins)
        {
            // Instantiates the prefab loaded from Resources for this product id, parented to
            // skinParent.
            Snowboarder skin = Instantiate(ShopMenu.LoadSkin(skins.Products[skinId]), skinParent);
            Stickman stickman = skin.GetComponentInChildren<Stickman>(true);
            // The include-inactive searches find the Stickman and its Animator even when they are
            // disabled; LootBoxPoser then holds that Animator on the Lootbox pose.
            stickman.GetComponentInChildren<Animator>(true).gameObject.AddComponent<LootBoxPoser>();

            // Disabling Snowboarder and Stickman stops their per-frame callbacks on the displayed
            // model.
            stickman.enabled = false;
            skin.enabled = false;
        }

        private void SpawnMoney()
        {
            Instantiate(moneyPrefab, skinParent);
        }
    }
}
