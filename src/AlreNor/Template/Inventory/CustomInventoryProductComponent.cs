/*
 * Shows one inventory item: Init reflects ownership, quantity, activation and multi-ownership
 * through the overlay, amount text, selection highlight and badge, then loads the icon over the
 * placeholder. Clicking an owned item, or any item of a multi-ownership category, refreshes the
 * master shelves for that category, highlights this item and asks the shop controller to activate
 * it.
 */
using AlreNor.Services.MetaGame.Shop;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Inventory
{
	public class CustomInventoryProductComponent : AlreNor.Services.MetaGame.Shop.ShopProductComponent
	{
		public TextMeshProUGUI ProductTitle;
		public Image ProductImage;
		public Image ProductPlaceHolder;
		public Image Overlay;
		public CustomInventoryShelvesComponent Master;
		public Image SelectedOverlay;
		public GameObject Badge;
		public TextMeshProUGUI Amount;
		public bool Selected { get; private set; }
		private bool _clicked;

		public CustomInventoryProductComponent(ShopProduct product) : base(product){}

		public override void Init(ShopProduct product) {
			base.Init(product);

			if (product.IsOwned) {
				Overlay.gameObject.SetActive(false);
			}

			Amount.text = product.Quantity.ToString();

			// This only sets the highlight; nothing is activated during Init.
			if (product.Activated) {
				SetSelected();
			}
			// The badge appears only for owned items in multi-ownership categories.
			if (product.IsOwned && product.Category.MultiOwnership) {
				ShowBadge();
			}
			
			ProductTitle.text = Product.ProductId;
			Product.GetIcon().Then(sprite => {
				
				ProductPlaceHolder.gameObject.SetActive (false);
				
				ProductImage.gameObject.SetActive (true);
				ProductImage.sprite = sprite;
				
				return sprite;
			});
		}

		public void ShowBadge() {
			Badge.SetActive(true);
		}

		public void SetSelected() {
			Selected = true;
			SelectedOverlay.gameObject.SetActive(true);
		}
		public void UnSelect() {
			Selected = false;
			SelectedOverlay.gameObject.SetActive(false);
		}

		public void OnClick() {
			if (Product.IsOwned || Product.Category.MultiOwnership) {
				// _clicked ignores repeat clicks until ActivateProduct settles.
				if (!_clicked) {
					_clicked = true;
					Master.Refresh(Product.Category);
					SetSelected();
					ShopController.ActivateProduct(Product).Finally(() =>
						{
							_clicked = false;
						}
					);
				}
			}
		}
	}
}
