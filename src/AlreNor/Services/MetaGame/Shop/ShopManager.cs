/*
 * Fills a UI container with one entry per shop product. Start checks the prefab, clears the
 * container's existing children, then requests the catalogue and, once it resolves, walks every
 * category's products. InitProduct instantiates the prefab under the container and hands the
 * product to the first ShopProductComponent on that instance.
 */
using AlreNor.Tools.Extensions;
using System;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    public class ShopManager : MonoBehaviour
    {
        public GameObject ProductsContainer;
        public GameObject DefaultShopProductPrefab;

        private void Start()
        {
            if (this.DefaultShopProductPrefab == null)
                throw new Exception("ShopProduct Prefab was not defined");
            // Unity defers Destroy to the end of the frame, so the old children can still exist
            // while the new entries are being added.
            foreach (GameObject child in this.ProductsContainer.GetChildren())
                UnityEngine.Object.Destroy(child);
            ShopController.GetCatalogue(false).Then(catalogue =>
            {
                foreach (ShopCategory shopCategory in catalogue.Catalogue.Values)
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, ShopProduct> product in shopCategory.Products)
                        this.InitProduct(product.Value);
                }
            });
        }

        private void InitProduct(ShopProduct product)
        {
            ShopProductComponent[] components = UnityEngine.Object.Instantiate<GameObject>(this.DefaultShopProductPrefab, this.ProductsContainer.transform).GetComponents<ShopProductComponent>();
            if (components.Length == 0)
                throw new Exception("The ShopProduct Prefab does not have a ShopProductComponent script attached");
            components[0].Init(product);
        }
    }
}
