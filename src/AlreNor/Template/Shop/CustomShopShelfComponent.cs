/*
 * Supplies one shelf's products: Init stores the category id and runs the base Init, and
 * GetProducts fetches that category, rejects it when it is not buyable, shows its name and returns
 * its buyable products sorted.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Shop
{
	public class CustomShopShelfComponent : ShopShelfComponent{
		public string CategoryId;
		public Text CategoryNameView;

		public void Init(string categoryId) {
			CategoryId = categoryId;

			Init();
		}

		protected override IPromise<List<ShopProduct>> GetProducts() {
			return ShopController.GetCategory(CategoryId).Then(category => {

				if (!category.Buyable) {
					return Promise<List<ShopProduct>>.Rejected(new Exception("This Category is not buyable"));
				}
				if (CategoryNameView != null) {
					CategoryNameView.text = category.Name;
				}

				var result = new List<ShopProduct>();
				foreach (var product in category.Products.Values) {
					if (!product.NotBuyable) {
						result.Add(product);
					}
				}
				// Sorted with the default comparer for ShopProduct.
				result.Sort();
				return Promise<List<ShopProduct>>.Resolved(result);
			});
		}
	}
}
