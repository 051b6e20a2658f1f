/*
 * Init clears the shelf at once, but the new product objects appear only when the subclass's
 * promise resolves, each built from the one default prefab unless InitProduct is overridden; a
 * rejected promise leaves the shelf empty.
 */
using System;
using System.Collections.Generic;
using AlreNor.Tools.Extensions;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// One shelf of the shop: Init empties the container and puts one product prefab per product that
    /// the subclass supplies (GetProducts), handing each its product.
    /// </summary>
    public abstract class ShopShelfComponent : MonoBehaviour
    {
        public GameObject ProductsContainer;
        public GameObject DefaultShopProductPrefab;

        public void Init()
        {
            if (DefaultShopProductPrefab == null)
                throw new Exception("ShopProduct Prefab was not defined");

            // Destroy takes effect at the end of the frame, so the old children still exist while
            // this frame runs.
            foreach (GameObject child in ProductsContainer.GetChildren())
                Destroy(child);

            GetProducts().Then(products =>
            {
                foreach (ShopProduct product in products)
                    InitProduct(product);
            });
        }

        protected abstract IPromise<List<ShopProduct>> GetProducts();

        protected virtual void InitProduct(ShopProduct product)
        {
            GameObject productGameObject = Instantiate(DefaultShopProductPrefab, ProductsContainer.transform);
            ShopProductComponent productComponent = productGameObject.GetComponent<ShopProductComponent>();
            // Throwing here stops the loop in Init, so products after this one get no object.
            if (productComponent == null)
                throw new Exception("The ShopProduct Prefab does not have a ShopProductComponent script attached");

            productComponent.Init(product);
        }
    }
}
