/*
 * Fills a shop product tile: shows the product id as the title, swaps the placeholder for the icon
 * once it loads, and rebuilds the purchase buttons, one per currency with a non-zero price. Each
 * button gets this tile's object, from which it reads the price.
 */
using RSG;
using UnityEngine.Events;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Shop
{
	public class CustomShopProductComponent : ShopProductComponent
	{
		public Text ProductTitle;
		public Image ProductImage;
		public GameObject PurchaseButtonPrefab;
		public GameObject PurchaseButtonsContainer;
		public Image ProductPlaceHolder;

		public CustomShopProductComponent(ShopProduct product) : base(product){}


		public override void Init(ShopProduct product) {
			base.Init(product);

			if (ProductTitle != null) {
				ProductTitle.text = Product.ProductId;
			}
			// The icon loads asynchronously; on failure the error is logged and the placeholder
			// stays visible.
			Product.GetIcon().Then(sprite => {
				if (ProductPlaceHolder != null) {
					ProductPlaceHolder.gameObject.SetActive (false);
				}
				if (ProductImage != null) {
					ProductImage.gameObject.SetActive (true);
					ProductImage.sprite = sprite;
				}
			}).Catch(Debug.Log);

			// Old buttons are cleared first, so calling Init again leaves no duplicates.
			foreach(var child in PurchaseButtonsContainer.GetChildren())
			{
				Destroy(child);
			}

			if (PurchaseButtonPrefab != null && PurchaseButtonsContainer != null) {
				foreach (var price in Product.GetPrices().Values) {

					// Zero-amount prices get no button; for example, prices of 0 in one currency
					// and 50 in another show only the 50 button.
					if ( price.Amount != 0) {
						
						var purchaseButton = Instantiate(PurchaseButtonPrefab, PurchaseButtonsContainer.transform)
						    .GetComponent<CustomPurchaseButtonComponent>();
						if (purchaseButton == null) {
							throw new System.Exception("The ShopProduct Prefab does not have a ShopProductComponent script attached");
						}
						purchaseButton.Init(gameObject, price.Currency);
					}
				}
			}
		}
	}
}
