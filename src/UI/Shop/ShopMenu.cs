using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using EasyUtils.EasyUpgradeWindow;
using Gameplay;
using Gameplay.Player;
using AlreNor.Services;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NaughtyAttributes;
using UI.InGame;
using UI.StartMenu;
using UI.Upgrade;
using UnityEngine;

namespace UI.Shop
{
    public class ShopMenu : MonoBehaviour
    {
        [SerializeField] private SkinButton skinButtonPrefab;

        [SerializeField] private CameraAnchor shopAnchor;
        [SerializeField] private CameraTarget shopTarget;

        [SerializeField] private Tab myTab;
        [SerializeField] private Transform content;
        [SerializeField] private GameObject wallet;
        [SerializeField] private GameObject shopBanner;

        public static string CurrentSkin { get { return DataSave.Get("current_skin", "default"); } private set { DataSave.Set("current_skin", value); } }
        public static bool hasUnlockedNewSkin;

        private List<ShopProduct> skins;
        private const string Path = "Skins/";

        private CameraTarget initialCameraTarget;
        private CameraAnchor initialCameraAnchor;
        private GameCamera gameCamera;
        private Animator upgradeMenuAnimator;
        private StartMenu.StartMenu startMenu;

        private static ShopCategory skinCategory;
        private bool isRaceStarted;

        private const float FixedTransitionDuration = 0.3f;

        void Start()
        {
            ShopCategory category = null;
            JObject json = (JObject)JsonConvert.DeserializeObject((Resources.Load("test") as TextAsset).text);
            if (json != null)
            {
                category = new ShopCategory(json);
            }
            
            CategoryLoaded(category);
            startMenu = FindObjectOfType<StartMenu.StartMenu>();
            Tab.onClick += TabClicked;

            gameCamera = FindObjectOfType<GameCamera>();
            upgradeMenuAnimator = GetComponentInParent<UpgradeMenu>().GetComponent<Animator>();

            initialCameraTarget = gameCamera.cameraTarget;
            initialCameraAnchor = gameCamera.cameraAnchor;

            SetToDefaultMode();

            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, (a) => { isRaceStarted = true; });
        }

        private void TabClicked(Tab clickedTab)
        {
            if (clickedTab == myTab)
            {
                SetShopMode();
            }
            else
            {
                SetToDefaultMode();
            }
        }

        private void CategoryLoaded(ShopCategory category)
        {
            EnsureDefaultSkinIsOwned();
            InstantiateCurrentSkin();
            skinCategory = category;
            LoadButtons();
        }

        private static void EnsureDefaultSkinIsOwned()
        {
        }

        private void LoadButtons()
        {
            skins = skinCategory.Products.Values.Select(v => v).ToList();
            skins.Sort((ShopProduct p1, ShopProduct p2) => p1.Order.CompareTo(p2.Order));

            foreach (ShopProduct skin in skins)
            {
                SkinButton skinButton = Instantiate(skinButtonPrefab, content);

                skinButton.Setup(skin);
                skinButton.Button.onClick.AddListener(() => ButtonClicked(skin));
            }
        }

        private static void InstantiateCurrentSkin()
        {
            ApplySkin(LoadSkin(CurrentSkin));
        }

        private static void ApplySkin(Snowboarder skinPrefab)
        {
            GameObject player = Snowboarder.Player().gameObject;
            Vector3 position = player.transform.position;
            Destroy(player);
            Instantiate(skinPrefab, position, Quaternion.identity);

            Snowboarder.ResetPlayer();
        }

        private void ButtonClicked(ShopProduct skin)
        {
            ApplySkin(LoadSkin(skin));
            CurrentSkin = skin.ProductId;
            UpdateButtonsState(skin);
        }

        private void UpdateButtonsState(ShopProduct skin)
        {
            foreach (SkinButton skinButton in GetComponentsInChildren<SkinButton>())
            {
                skinButton.UpdateSkinIcon(skin);
                skinButton.UpdateState();
            }
        }

        public static Snowboarder LoadSkin(ShopProduct skin)
        {
            return LoadSkin(skin.ProductId);
        }

        private static Snowboarder LoadSkin(string skinId)
        {
            return Resources.Load<Snowboarder>(Path + skinId);
        }

        public static void UnlockSkin(string skinId)
        {
            ShopController.UnlockShopProduct("skin", skinId, 1, CURRENCY.NONE);
            CurrentSkin = skinId;
        }

        void SetShopMode()
        {
            if (!isRaceStarted)
            {
                gameCamera.cameraAnchor = shopAnchor;
                gameCamera.cameraTarget = shopTarget;
                upgradeMenuAnimator.CrossFadeInFixedTime("Shop", FixedTransitionDuration);

                startMenu.Hide();

                shopBanner.SetActive(true);
            }
        }

        void SetToDefaultMode()
        {
            if (!isRaceStarted)
            {
                gameCamera.cameraAnchor = initialCameraAnchor;
                gameCamera.cameraTarget = initialCameraTarget;
                upgradeMenuAnimator.CrossFadeInFixedTime("Regular", FixedTransitionDuration);

                startMenu.Show();

                shopBanner.SetActive(false);
            }
        }

#if UNITY_EDITOR
        void OnValidate()
        {
        }
#endif
    }
}
