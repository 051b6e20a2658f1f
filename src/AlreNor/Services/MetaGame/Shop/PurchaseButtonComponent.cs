/*
 * Unity button behaviour that buys the product shown by its Parent object. A click looks up the
 * ShopProductComponent on Parent and asks ShopController to buy one unit in the chosen Currency,
 * and any rejection is logged to the shell console. Parent and Currency are meant to be set
 * through Init before the first click. The class is abstract, so only a subclass can be attached
 * to a GameObject.
 */
using UnityEngine;
using System;
using RSG;
using UnityEngine.UI;
using AlreNor.Libs.JSON;
using UltimateConsole = AlreNor.Services.UI.UltimateConsole;

namespace AlreNor.Services.MetaGame.Shop
{
    [RequireComponent(typeof(Button))]
    public abstract class PurchaseButtonComponent : MonoBehaviour
    {
        public GameObject Parent;
        public CURRENCY Currency;

        protected void Start()
        {
            // The listener is registered in Start, so clicks are only handled once Unity has
            // started this component.
            gameObject.GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        public virtual void Init(GameObject parent, CURRENCY currency)
        {
            Parent = parent;
            Currency = currency;
        }

        private void OnClicked()
        {
            MakePurchase();
        }

        private IPromise<ShopProduct> MakePurchase(int quantity = 1)
        {
            ShopProductComponent shopProduct = Parent.GetComponent<ShopProductComponent>();
            // If Parent lacks a ShopProductComponent, the click ends in an exception and no
            // purchase request is made.
            if (shopProduct == null)
            {
                throw new Exception("The ShopSelf Prefab does not have a ShopProductComponent script attached");
            }
            IPromise<ShopProduct> promise = ShopController.Buy(shopProduct.Product, Currency, quantity);
            // Catch only logs the error; the returned promise is still rejected for anyone
            // chaining on it.
            promise.Catch((error) =>
            {
                UltimateConsole.ShellLog.Log(error);
            });
            return promise;
        }
    }
}
