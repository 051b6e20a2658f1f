/*
 * Runs a shop for one category of skins. Init fetches the category through ShopController, builds
 * a TSkin for each product, then selects the product ShopController reports as activated, or
 * unlocks and selects the default skin. Each Skin loads its scriptable, icon and achievement
 * threshold; selecting it activates the product, calls OnActivate and reports back through
 * SetSelected, which refreshes the cells and the owned count. FillShop creates one cell per skin
 * under the holder for its SkinType, and skins stays null until Init's promise chain settles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public abstract class ShopManager<TCell, TSkin> : Singleton<ShopManager<TCell, TSkin>>
        where TCell : PlayerCell<TCell, TSkin>
        where TSkin : Skin<TCell, TSkin>, new()
    {

        #region Variables
        //-------------------------------------------------------
        //referencies
        [Header("Refs")]
        public PlayerCell<TCell, TSkin> playerCellPrefab;
        /// <summary>
        /// Parent transform per SkinType used by FillShop; a skin whose type has no entry makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public Dictionary<SkinType, Transform> playerCellHolder;
        public Text nbUnlockedText;
        public HorizontalScrollSnap shopScrollView;

        [Header("Shop vars")]
        public string CategoryName = "skins";
        public string DefaultSkinName = "basic";

        [Header("Title")]
        public Text titleText;
        /// <summary>
        /// Indexed by the scroll view's page index, so it needs an entry for every page.
        /// </summary>
        public string[] titleTextValuesPerPage;


        public Skin<TCell,TSkin> selected { get; private set; }
        public Skin<TCell,TSkin> previewSkin { get; private set; }

        [Header("MISC")]
        public Text descriptionText;


        public List<PlayerSkinScriptable> SkinScriptables;
        public ShopCatalogue catalogue { get; private set; }
        public ShopCategory category { get; private set; }
        public List<Skin<TCell,TSkin>> skins { get; private set; }
        /// <summary>
        /// Set by FillShop so that cells are created only once.
        /// </summary>
        [HideInInspector]
        public bool filled;

        /// <summary>
        /// Cached owned count; zero doubles as not computed, so when nothing is owned the getter
        /// recounts on every read.
        /// </summary>
        private int _nbUnlocked;
        public int JumpOnPage { get; set; }

        public int nbUnlocked
        {
            get
            {
                if (_nbUnlocked == 0)
                {
                    _nbUnlocked = 0;
                    foreach (var s in skins)
                    {
                        if (s.product.IsOwned)
                            _nbUnlocked++;
                    }
                }

                return _nbUnlocked;
            }
        }
        #endregion


        //Core methods
        //-------------------------------------------------------

        #region Core methods

        public virtual void Init(Action a = null)
        {
            // Resets the selection, then loads the category asynchronously; the callback a runs
            // once a selection has been started, not once it completes, because the select
            // promises are not awaited.
            JumpOnPage = -1;
            selected = null;
            previewSkin = null;


            ShopController.GetCategory(CategoryName).Then(shopCategory =>
            {
                category = shopCategory;
                UpdateSkins(a);
            });

            if (titleText != null)
            {
                UpdatePageTitle(0);
                shopScrollView.OnSelectionPageChangedEvent.AddListener(UpdatePageTitle);
            }

        }


        /// <summary>
        /// Linear, case-sensitive match on ProductId that returns the first hit or null; skins must
        /// already be loaded, since iterating a null list throws.
        /// </summary>
        public virtual Skin<TCell,TSkin> GetSkinWithId(string id)
        {
            foreach (var s in skins)
            {
                if (s.product.ProductId == id)
                    return s;
            }

            return null;
        }

        /// <summary>
        /// Resolves false for an unknown id; otherwise returns the promise of Skin.Select, which
        /// resolves true or rejects.
        /// </summary>
        public virtual IPromise<bool> SelectSkinWithId(string id)
        {
            var skinFound = GetSkinWithId(id);

            if (skinFound != null)
                return SelectSkin(skinFound);

            return Promise<bool>.Resolved(false);

        }
        /// <summary>
        /// Looks the product up by id, so the skin selected is this manager's own instance rather
        /// than one built from p.
        /// </summary>
        public virtual IPromise<bool> SelectSkin(ShopProduct p)
        {
            var skinFound = GetSkinWithId(p.ProductId);

            if (skinFound != null)
            {
                return SelectSkin(skinFound);
            }

            return Promise<bool>.Resolved(false);
        }

        public virtual IPromise<bool> SelectSkin(Skin<TCell, TSkin> s)
        {
            return s.Select();
        }


        public virtual void SetSelected(Skin<TCell,TSkin> s)
        {
            if (s == null) return;
            // Compares by ProductId, so reselecting the same product leaves the UI untouched; the
            // second SetSelected call in Skin.Select, after Activate, therefore does nothing.
            if (selected == null || s.product.ProductId != selected.product.ProductId)
            {
                selected = s;
                UpdateShopUI();
            }
        }

        public virtual void FillShop()
        {
            if (filled) return;

            // Sorts by product.Order through CompareTo, so cells appear in that order.
            skins.Sort();

            foreach (var s in skins)
            {
                var skinType = s.GetType();
                // Skins of type None get no cell and keep a null cell reference.
                if (skinType == SkinType.None) continue;

                var holderTr = playerCellHolder[skinType];
                var cell = Instantiate(playerCellPrefab, Vector3.zero, Quaternion.identity, holderTr);
                // Moves the new cell after its siblings, so later skins appear after earlier ones.
                cell.transform.SetSiblingIndex(999);
                cell.skin = s;
                s.cell = cell;
                cell.UpdateUI();
            }


            filled = true;
        }


        public virtual void UpdateShopUI()
        {
            // Recounts owned skins from scratch and refreshes the cache read by nbUnlocked; with 3
            // of 10 owned, the label reads 3/10.
            _nbUnlocked = 0;
            foreach (var skin in skins)
            {
                if (skin.product.IsOwned)
                {
                    _nbUnlocked++;
                }

                if (skin == null || skin.cell == null) continue;

                skin.cell.UpdateUI();
            }

            if (nbUnlockedText != null)
                nbUnlockedText.text = _nbUnlocked + "/" + skins.Count;

        }

        public virtual bool IsReady()
        {
            // False until skins are loaded and non-empty, a skin is selected, and every skin
            // reports its scriptable found and its achievement fetch settled.
            if (skins == null || skins.Count <= 0 || selected == null) return false;

            foreach (var skin in skins)
            {
                if (!skin.IsReady()) return false;
            }
            return true;
        }

        #endregion

        //Private stuff
        //-------------------------------------------------------

        #region Utils

        private void UpdateSkins(Action a = null)
        {
            // Each new TSkin starts loading through Instantiate, which calls Init. The new list
            // replaces skins only inside the activated-product callback, so until then readers
            // still see the previous list; if that lookup fails, the default skin is selected
            // instead.
            var updatedSkins = new List<Skin<TCell, TSkin>>();
            foreach (var product in category.Products.Values)
            {
                var skin = new TSkin();
                skin.Instantiate(product);
                updatedSkins.Add(skin);
            }


            ShopController.GetCategoryActivated(CategoryName).Then(product =>
            {
                skins = updatedSkins;
                if (product == null)
                    SelectDefault();
                else
                    SelectSkin(product);

                if (a != null) a();
            }).Catch(err =>
            {
                skins = updatedSkins;
                SelectDefault();
                if (a != null) a();
            });
        }

        IEnumerator InitSkins(List<Skin<TCell, TSkin>> l)
        {
            for (int i = 0; i < l.Count; i++)
            {
                l[i].Init();
                yield return null;
            }
        }

        private void UpdatePageTitle(int index)
        {
            titleText.text = titleTextValuesPerPage[index];
        }


        private void SelectDefault()
        {
            // Unlocks the default product with quantity 1 and CURRENCY.NONE, then selects it;
            // failures are only logged.
            ShopController.UnlockShopProduct(CategoryName, DefaultSkinName, 1, CURRENCY.NONE)
                .Then(a => { SelectSkinWithId(DefaultSkinName); }).Catch(e =>
                {
                    ShellLog.LogError(ShellLog.LogSource.Shop, e);
                });
        }

        #endregion
    }


    /// <summary>
    /// Wraps one ShopProduct with its sprite, scriptable asset, achievement threshold and shop
    /// cell; skins sort by product.Order.
    /// </summary>
    [Serializable]
    public abstract class Skin<TCell,TSkin> : IComparable<Skin<TCell,TSkin>>
        where TCell : PlayerCell<TCell,TSkin>
        where TSkin : Skin<TCell,TSkin>, new()
    {
        public string name;

        public ShopProduct product;
        public Sprite img;

        public PlayerCell<TCell,TSkin> cell;

        /// <summary>
        /// Null until the threshold fetch succeeds, and stays null if the fetch fails.
        /// </summary>
        public AchievementThreshold achievement { get; private set; }


        private PlayerSkinScriptable scriptable;
        /// <summary>
        /// Set once the fetch settles either way, so IsReady does not wait forever on a failed
        /// fetch.
        /// </summary>
        private bool achievementFetched = false;

        public abstract void OnActivate(Action a = null);

        /// <summary>
        /// Hides object.GetType, so calls made through a Skin reference return a SkinType.
        /// </summary>
        public abstract SkinType GetType();

        public abstract int GetPageIndex();

        /// <summary>
        /// Parameterless constructor required by the new() constraint that UpdateSkins uses; such a
        /// skin has no product until Instantiate is called.
        /// </summary>
        public Skin()
        {
        }

        public Skin(ShopProduct p)
        {
            Instantiate(p);
        }


        public void Instantiate(ShopProduct p)
        {
            product = p;

            name = p.ProductId;
            Init();
        }

        /// <summary>
        /// Needs product to be set first. The image load starts here, and its result is only cached
        /// in img.
        /// </summary>
        public void Init()
        {
            SetScriptable();
            GetImage();

            product.GetAchievementThreshold().Then(a =>
                {
                    achievementFetched = true;
                    achievement = a;
                })
                .Catch(a => { achievementFetched = true; });
        }

        public bool IsReady()
        {
            return product != null && scriptable != null && achievementFetched;
        }

        public PlayerSkinScriptable GetScriptable()
        {
            return scriptable;
        }

        public IPromise<bool> Select()
        {
            // Waits for product, rejects when no scriptable matched, asks ShopController to
            // activate the product, then runs Activate and resolves true once OnActivate invokes
            // its callback.
            var prm = new Promise<bool>();
            WaitForInit(() =>
            {
                if (scriptable == null)
                {
                    prm.Reject(new Exception("Scriptable not ready for " + product.ProductId));
                    return;
                }

                ShopController.ActivateProduct(product).Then(p =>
                {
                    Activate(() =>
                    {
                        ShopManager<TCell,TSkin>.Instance.SetSelected(this);
                        prm.Resolve(true);
                    });
                }).Catch(err =>
                {
                    ShellLog.LogError(ShellLog.LogSource.Shop, "Skin select error: " + err);
                    prm.Reject(err);
                });
            });

            return prm;
        }

        public void Activate(Action a = null)
        {
            // Marks this skin selected before OnActivate runs; with no scriptable, OnActivate runs
            // at once, otherwise it waits for product through WaitForInit.
            ShopManager<TCell,TSkin>.Instance.SetSelected(this);
            if (scriptable == null)
                OnActivate(a);
            else
                WaitForInit(() => { OnActivate(a); });
        }

        public IPromise<Sprite> GetImage()
        {
            // Returns the cached sprite when there is one; otherwise loads IconURL through Media
            // and caches the result.
            if (img != null)
                return Promise<Sprite>.Resolved(img);

            var prm = new Promise<Sprite>();
            Media.GetSprite(product.IconURL).Then(s =>
                {
                    img = s;
                    prm.Resolve(s);
                })
                .Catch(err => { prm.Reject(err); });
            return prm;
        }


        public string GetDescription()
        {
            if (achievement == null)
            {
                if (product.ProductId == ShopManager<TCell,TSkin>.Instance.DefaultSkinName)
                    return "The original";

                return String.Empty;
            }

            return achievement.Description;
        }

        public int GetThreshold()
        {
            if (achievement == null) return -1;

            return achievement.ThresholdValue;
        }

        public int GetThresholdUserValue()
        {
            if (achievement == null) return -1;

            return achievement.Achievement.UserValue;
        }

        public int GetRemainingThreshold()
        {
            if (achievement == null) return -1;

            // A threshold of 50 with a user value of 20 leaves 30; a user value of 60 gives -10.
            return achievement.ThresholdValue - achievement.Achievement.UserValue;
        }

        public IPromise<AchievementReward> MarkRewardedWatched()
        {
            // Rejects when there is no achievement or its id is "levels"; otherwise adds 1 to the
            // user value and claims, using the product id when the achievement id is null.
            if (achievement == null || achievement.Achievement == null || achievement.Achievement.Id == "levels")
                return Promise<AchievementReward>.Rejected(new Exception("Not a rewarded skin"));

            return AchievementsController.IncrementUserValueAndClaim(achievement.Achievement.Id ?? product.ProductId, 1);
        }

        private void WaitForInit(Action a)
        {
            // Skin is not a MonoBehaviour, so the wait runs as a coroutine on the manager
            // singleton.
            ShopManager<TCell,TSkin>.Instance.StartCoroutine(SubWaitForInit(a));
        }

        private IEnumerator SubWaitForInit(Action a)
        {
            while (product == null)
                yield return null;

            a();
        }

        private void SetScriptable()
        {
            // Matches the asset name to ProductId ignoring case and keeps the first hit; with no
            // match, scriptable stays null, so IsReady is false and Select rejects.
            foreach (var pss in ShopManager<TCell,TSkin>.Instance.SkinScriptables)
                if (pss.name.ToLower() == product.ProductId.ToLower())
                {
                    scriptable = pss;
                    return;
                }
        }

        public int CompareTo(Skin<TCell,TSkin> other)
        {
            return product.Order.CompareTo(other.product.Order);
        }
    }
}
