/*
 * Builds the shop screen: on Start it empties the shelves container, fetches the catalogue and
 * instantiates one CustomShopShelfComponent shelf per buyable category, handing each its category
 * id.
 */
using System;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Template.Shop {
	public class CustomShopShelvesComponent : MonoBehaviour {
		public GameObject ShelvesContainer;
		public GameObject DefaultShopShelfPrefab;

		void Start() {
			// Checked first, so a missing prefab fails before the container is cleared.
			if (DefaultShopShelfPrefab == null) {
				throw new Exception("ShopProduct Prefab was not defined");
			}

			foreach(var child in ShelvesContainer.GetChildren())
			{
				Destroy(child);
			}

			// Fetch errors are only logged, which leaves the container empty.
			ShopController.GetCatalogue(false).Then(catalogue => {
				foreach (var category in catalogue.Catalogue.Values) {
					if (category.Buyable) {
						InitShelf(category);
					}
				}
			}).Catch(Debug.Log);
		}

		private void InitShelf(ShopCategory shopCategory) {
			
				if (shopCategory.Buyable) {
				var shelf = Instantiate(DefaultShopShelfPrefab, ShelvesContainer.transform)
					.GetComponent<CustomShopShelfComponent>();
				if (shelf == null) {
					throw new Exception("The ShopSelf Prefab does not have a CustomShopShelfComponent script attached");
				}
				shelf.Init(shopCategory.CategoryId);
			}
		}
	}
}
