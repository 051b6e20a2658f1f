/*
 * Sets up one purchase button for a shop product in one currency: after the base setup it finds
 * the ShopProductComponent on the parent, tints the button from the currency's active settings and
 * shows the product's price in that currency.
 */
using AlreNor.Services.MetaGame.Money.Unity;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Shop
{
    public class CustomPurchaseButtonComponent : PurchaseButtonComponent
    {
        public AmountCurrencyComponent AmountCurrencyComponent;

        public override void Init(GameObject parent, CURRENCY currency)
        {
            base.Init(parent, currency);

            var shopProductComponent = Parent.GetComponent<ShopProductComponent>();
            // The price shown below comes from this component's product, so a parent without one
            // cannot be set up.
            if (shopProductComponent == null) {
                throw new System.Exception("The ShopProduct Prefab does not have a ShopProductComponent script attached");
            }

            AmountCurrencyComponent.Currency = currency;

			var preset = AmountCurrencyComponent.GetActiveSettings();
			// With no active preset the Image keeps its prefab color.
			if( preset !=null)
				gameObject.GetComponent<Image>().color = preset.BaseColor;
			
            AmountCurrencyComponent.CurrencyAmount.text = shopProductComponent.Product.GetPrice(Currency).ToString();
			AmountCurrencyComponent.Init();
        }
    }
}
