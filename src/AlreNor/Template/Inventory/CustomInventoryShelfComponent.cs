/*
 * Shows one inventory shelf bound to a shop category. Init stores the category id and runs the
 * inherited Init. GetProducts fetches that category from ShopController, writes its name into the
 * optional label and returns its products as a list.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace AlreNor.Template.Inventory
{
    public class CustomInventoryShelfComponent : ShopShelfComponent
    {
        public string CategoryId;
        public Text CategoryNameView;
        
        public void Init(string categoryId)
        {
            CategoryId = categoryId;
            Init();
        }

        protected override IPromise<List<ShopProduct>> GetProducts()
        {
            return ShopController.GetCategory(CategoryId).Then(category =>
            {

                if (CategoryNameView != null)
                {
                    CategoryNameView.text = category.Name;
                }

                List<ShopProduct> result = new List<ShopProduct>();

                foreach (ShopProduct shopProduct in category.Products.Values)
                {
                    result.Add(shopProduct);
                }
                
                // Products are copied in the category dictionary's enumeration order; an empty
                // category yields an empty list.
                return Promise<List<ShopProduct>>.Resolved(result);
            });
        }
    }
}
