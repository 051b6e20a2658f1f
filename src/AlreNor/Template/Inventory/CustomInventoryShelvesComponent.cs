/*
 * Builds the inventory screen as a set of category shelves. Start checks the prefab, clears the
 * container, then loads the shop catalogue and adds a CustomInventoryShelfComponent for each
 * category whose id is in ValidCat and that is not buyable. After each shelf is added, every
 * product already on any shelf gets this component as its Master. Refresh, given a category,
 * unselects the selected products on that category's shelf.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Inventory
{
    public class CustomInventoryShelvesComponent : MonoBehaviour
    {
        public GameObject ShelvesContainer;
        public GameObject DefaultInventoryShelfPrefab;
        /// <summary>
        /// Lists the category ids that get a shelf; it is editable in the inspector. Matching uses
        /// IndexOf, so it is exact and case-sensitive.
        /// </summary>
        public List<string> ValidCat = new List<string>()
        {
            "character_outfits",
            "spells",
            "maps",
            "flag_shapes",
            "flag_icons",
            "character_shapes",
        };        

        private void Start()
        {
            if (DefaultInventoryShelfPrefab == null)
                throw new Exception("ShopProduct Prefab was not defined");

            foreach (GameObject child in ShelvesContainer.GetChildren())
            {
                Destroy(child);
            }

            // Catalogue load failures are logged as errors, and the container then stays empty.
            InitCatalogue().Catch(Debug.LogError);
        }

        private IPromise InitCatalogue(bool reset = false)
        {
            // reset defaults to false and is passed straight to ShopController.GetCatalogue; Start
            // uses the default.
            return ShopController.GetCatalogue(reset).Then((catalogue =>
            {
                foreach (ShopCategory shopCategory in catalogue.Catalogue.Values)
                {
                    if (ValidCat.IndexOf(shopCategory.CategoryId) >= 0) {
                        InitShelf(shopCategory);
                    }
                }
            }));
        }

        private void InitShelf(ShopCategory shopCategory)
        {

            // Buyable categories are skipped even when listed in ValidCat, so a shelf needs both
            // conditions.
            if (shopCategory.Buyable)
                return;
            
            GameObject newShelfGameObject = Instantiate(DefaultInventoryShelfPrefab, ShelvesContainer.transform);
            CustomInventoryShelfComponent shopCustomInventoryShelfComponent = newShelfGameObject.GetComponent<CustomInventoryShelfComponent>();            
            if (shopCustomInventoryShelfComponent == null)
                throw new Exception("The ShopSelf Prefab does not have a CustomShopShelfComponent script attached");

            shopCustomInventoryShelfComponent.Init(shopCategory.CategoryId);

            // The whole container is rescanned after each new shelf, so products on earlier
            // shelves are assigned again. Only products that are already children at this moment
            // are reached.
            foreach (GameObject child in ShelvesContainer.GetChildren())
            {
                CustomInventoryShelfComponent shopShelf = child.GetComponent<CustomInventoryShelfComponent>();
                if (shopShelf == null)
                    continue;

                foreach (GameObject productGameObject in shopShelf.ProductsContainer.GetChildren())
                {
                    CustomInventoryProductComponent customInventoryProduct = productGameObject.GetComponent<CustomInventoryProductComponent>();
                    if (customInventoryProduct == null)
                        continue;

                    customInventoryProduct.Master = this;
                }
            }
            
            // Forces the container's layout to recalculate now, so the new shelf is positioned
            // within the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(ShelvesContainer.transform as RectTransform);
        }

        public void Refresh(ShopCategory productCategory)
        {
            foreach (GameObject child in ShelvesContainer.GetChildren())
            {
                CustomInventoryShelfComponent shopShelf = child.GetComponent<CustomInventoryShelfComponent>();
                if (shopShelf == null)
                    continue;

                // Only the shelf whose CategoryId matches is changed; products on other shelves
                // keep their selection.
                if (shopShelf.CategoryId != productCategory.CategoryId)
                    continue;
                
                foreach (GameObject productGameObject in shopShelf.ProductsContainer.GetChildren())
                {
                    CustomInventoryProductComponent customInventoryProduct = productGameObject.GetComponent<CustomInventoryProductComponent>();
                    if (customInventoryProduct == null)
                        continue;
                    
                    // Products that are not selected are left alone, so UnSelect is called only on
                    // selected ones.
                    if (!customInventoryProduct.Selected)
                        continue;
                    
                    customInventoryProduct.UnSelect();
                }
            }
        }
    }
}
