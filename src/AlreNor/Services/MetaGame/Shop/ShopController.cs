/*
 * Gives the game a single static entry point to the shop. Catalogue and category lookups mostly
 * pass straight through to ShopSDK, while buying, activating, using and unlocking products combine
 * local catalogue edits with requests sent through DataLoader. Most methods first get the
 * catalogue or category promise and then do their work inside Then callbacks, so results arrive
 * asynchronously and failures travel down the same chain. Several server requests are started
 * without their promise being returned, so the caller's promise settles from the local catalogue
 * and the server reply is merged in later. A separate list of skin names is kept in DataSave, and
 * the "test" text resource can be read and rewritten.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;
using UnityEngine.Networking;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.CustomUserData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Shop
{
  public static class ShopController
  {
    #region Properties

    /// <summary>
    /// Cache for skinsContent; it stays null until the first read.
    /// </summary>
    private static string _content;

    /// <summary>
    /// Loads the "test" TextAsset once and then returns the cached text; GetShopInfo reads the same
    /// resource again on every call and does not use this cache.
    /// </summary>
    public static string skinsContent
    {
      get
      {
        if (_content == null)
        {
          _content =  (Resources.Load("test") as TextAsset).text;
        }
        return _content;
      }
    }

    #endregion

    #region Catalogue

    public static IPromise<ShopCatalogue> Init()
    {
      return ShopSDK.Init();
    }

    public static IPromise<ShopCatalogue> SyncCatalogue()
    {
      return ShopSDK.SyncCatalogue();
    }

    /// <summary>
    /// Always passes false as the first ShopSDK argument; forceReset is forwarded as the second.
    /// </summary>
    public static IPromise<ShopCatalogue> GetCatalogue(bool forceReset = false)
    {
      return ShopSDK.GetCatalogue(false, forceReset);
    }

    #endregion

    #region Categories

    public static IPromise<List<ShopCategory>> GetCategories()
    {
      return ShopSDK.GetCategories();
    }

    public static IPromise<ShopCategory> GetCategory(string categoryId)
    {
      return ShopSDK.GetCategory(categoryId);
    }

    public static IPromise<Dictionary<string, ShopProduct>> GetMineCategory(string categoryId)
    {
      // Resolves with only the products that GetOwnedProducts returns for that category, keyed the
      // way that method keys them.
      return GetCategory(categoryId).Then(category => category.GetOwnedProducts());
    }

    /// <summary>
    /// Filters by casting each product's Level to int, so levelShopProduct must be the numeric
    /// value of that level; a level with no match resolves with an empty list.
    /// </summary>
    public static IPromise<List<ShopProduct>> GetProductsByLevelAndCategory(string categoryId, int levelShopProduct)
    {
      return (GetCategory(categoryId)).Then(category =>
      {
        List<ShopProduct> result = new List<ShopProduct>();

        foreach (KeyValuePair<string, ShopProduct> item in category.Products)
        {
          if ((int)item.Value.Level == levelShopProduct)
            result.Add(item.Value);
        }

        return Promise<List<ShopProduct>>.Resolved(result);
      });
    }

    public static IPromise<ShopProduct> GetRandomShopProductByLevelAndCategory(string categoryId, int levelShopProduct)
    {
      return (GetProductsByLevelAndCategory(categoryId, levelShopProduct)).Then(shopProducts =>
      {
        // Turns an empty match into a rejection that names the category and the level, so callers
        // get an error instead of an index failure.
        if (shopProducts.Count == 0)
          return Promise<ShopProduct>.Rejected(new Exception("Get random shopProduct : The category " + categoryId + " does not contain " + levelShopProduct + " products"));

        // Random.Range with int arguments excludes the upper bound, so with 4 matches the index
        // runs from 0 to 3.
        return Promise<ShopProduct>.Resolved(shopProducts[UnityEngine.Random.Range(0, shopProducts.Count)]);
      });
    }

    public static IPromise<ShopProduct> GetProduct(string categoryId, string productId)
    {
      return ShopSDK.GetProduct(categoryId, productId);
    }

    public static IPromise<T> GetProduct<T>(string categoryId, string productId) where T : ShopProduct, new()
    {
      return ShopSDK.GetProduct<T>(categoryId, productId);
    }

    public static IPromise<ShopProduct> GetCategoryActivated(string categoryId, string productId = null)
    {
      // If the category already has active products, the first one is returned. Otherwise, when a
      // productId was given, that product is fetched and activated through ActivateProduct, which
      // rejects it if it isn't owned. With no productId the promise is rejected.
      return GetCategoryAllActivated(categoryId).Then(products =>
      {
        if (products.Count > 0)
          return Promise<ShopProduct>.Resolved(products[0]);
        else
          return productId != null ? GetProduct(categoryId, productId).Then(ActivateProduct)
                                    : Promise<ShopProduct>.Rejected(new Exception("No product is activated in this category : " + categoryId));
      });
    }

    public static IPromise<List<ShopProduct>> GetCategoryAllActivated(string categoryId)
    {
      return GetCategory(categoryId).Then(shopCategory => Promise<List<ShopProduct>>.Resolved(shopCategory.GetActiveProducts()));
    }

    #endregion

    #region Products

    /// <summary>
    /// Keeps one product per category (the first one from GetActiveProducts) and leaves out
    /// categories with no active product, so the dictionary can have fewer keys than the catalogue
    /// has categories.
    /// </summary>
    public static IPromise<Dictionary<string, ShopProduct>> GetActivated()
    {
      return GetAllActivated().Then(activatedLists =>
      {
        Dictionary<string, ShopProduct> activatedProducts = new Dictionary<string, ShopProduct>();

        foreach (KeyValuePair<string, List<ShopProduct>> item in activatedLists)
        {
          if (item.Value.Count != 0) // If there is an active product in the category
            activatedProducts[item.Key] = item.Value[0]; // Take this product (active product is the one at index 0 of the category)
        }

        return Promise<Dictionary<string, ShopProduct>>.Resolved(activatedProducts);
        });
    }

    /// <summary>
    /// Unlike GetActivated, every category in the catalogue gets an entry here, possibly an empty
    /// list.
    /// </summary>
    public static IPromise<Dictionary<string, List<ShopProduct>>> GetAllActivated()
    {
      return GetCatalogue().Then(shopCatalogue =>
      {
        Dictionary<string, List<ShopProduct>> activated = new Dictionary<string, List<ShopProduct>>();

        foreach (ShopCategory shopCategory in shopCatalogue.Catalogue.Values)
        {
          activated[shopCategory.CategoryId] = shopCategory.GetActiveProducts();
        }

        return Promise<Dictionary<string, List<ShopProduct>>>.Resolved(activated);
      });
    }

    #endregion

    #region Actions

    public static IPromise<ShopProduct> Buy(ShopProduct shopProduct, CURRENCY currency, int quantity = 1)
    {
      // Starts as a rejection so that IAP purchases fall straight into the Catch below and report
      // FailBuy.
      IPromise<bool> payment = Promise<bool>.Rejected(new Exception("IAP is not supported"));

      // TryBuy is reported before payment, so every attempt is recorded even when it fails.
      ShopEvents.TryBuy(shopProduct.ProductId);

      if (currency != CURRENCY.IAP)
      {
        // The charge is the unit price in this currency times quantity; for example, price 50 and
        // quantity 3 asks MoneyController for 150.
        payment = MoneyController.MockPayment(currency, shopProduct.GetPrice(currency) * quantity).Then(res => { return true; });
      }

      return payment.Then(a =>
      {
        ShopEvents.Bought(shopProduct.ProductId);

        // The local catalogue is updated only after payment succeeds: a product ref carrying the
        // bought quantity is added and saved locally.
        return GetCatalogue().Then(catalogue =>
        {
          ShopProductRef shopProductRef = shopProduct.GetProductRef();
          shopProductRef.Quantity = quantity;

          bool saveLocal = true;

          return catalogue.AddProductQuantity(shopProductRef, doSave: saveLocal);
        }).Then(updatedShopProduct =>
        {
          if (currency != CURRENCY.IAP)
          {
            JSONObject data = new JSONObject();
            data.Add("category_id", shopProduct.CategoryId);
            data.Add("product_id", shopProduct.ProductId);
            data.Add("quantity", quantity);
            data.Add("currency", currency.ToString().ToLower());
            // The buy request is sent without being returned. When it answers, UpdateProducts
            // merges the server's products into the catalogue, but the promise returned by Buy has
            // already resolved with the locally updated product.
            DataLoader.GetList<ShopProduct>("/shop/product/buy", "products", data).Then(UpdateProducts);
          }

          return Promise<ShopProduct>.Resolved(updatedShopProduct);
        });
      }).Catch((Exception err) =>
      {
        ShopEvents.FailBuy(shopProduct.ProductId, err.Message);
        return Promise<ShopProduct>.Rejected(err);
      });
    }

    /// <summary>
    /// Unlike Buy, the local catalogue is not changed before the server answers: the returned
    /// promise resolves with the products from the buy request after UpdateProducts has merged
    /// them.
    /// </summary>
    public static IPromise<List<ShopProduct>> BuyUnique(ShopProduct shopProduct, CURRENCY currency, int quantity = 1)
    {
      IPromise<bool> payment = Promise<bool>.Rejected(new Exception("IAP is not supported"));

      ShopEvents.TryBuy(shopProduct.ProductId);

      if (currency != CURRENCY.IAP)
      {
        payment = MoneyController.MockPayment(currency, shopProduct.GetPrice(currency) * quantity).Then(res => { return true; });
      }

      return payment.Then(a =>
      {
        ShopEvents.Bought(shopProduct.ProductId);

        JSONObject data = new JSONObject();
        data.Add("category_id", shopProduct.CategoryId);
        data.Add("product_id", shopProduct.ProductId);
        data.Add("quantity", quantity);
        data.Add("currency", currency.ToString().ToLower());

        return DataLoader.GetList<ShopProduct>("/shop/product/buy", "products", data).Then(UpdateProducts);
      }).Catch((Exception err) =>
      {
        ShopEvents.FailBuy(shopProduct.ProductId, err.Message);
        return Promise<List<ShopProduct>>.Rejected(err);
      });
    }

    #endregion

    #region Product Actions

    public static IPromise<ShopProduct> ActivateProduct(ShopProduct shopProduct)
    {
      // Rejects null and any product whose owned quantity is below 1, before any request is made.
      if (shopProduct == null || shopProduct.Quantity < 1)
        return Promise<ShopProduct>.Rejected(new Exception("Trying to activate a product that is not owned"));

      JSONObject data = new JSONObject();
      data.Add("category_id", shopProduct.CategoryId);
      data.Add("product_id", shopProduct.ProductId);

      // Stays resolved when the category's MultiActivations is 1, so the other active products are
      // not checked at all.
      IPromise disableOthersIfNeeded = Promise.Resolved();

      if (shopProduct.Category.MultiActivations != 1)
      {
        disableOthersIfNeeded = GetCategoryAllActivated(shopProduct.CategoryId).Then((List<ShopProduct> activatedProducts) =>
        {
          // For any other value, nothing needs doing if no product is active yet. With 2 the
          // activation is refused, with 3 every currently active product is switched off locally,
          // and any other value rejects with that value in the message.
          if (activatedProducts.Count == 0)
            return Promise.Resolved();

          if (shopProduct.Category.MultiActivations == 2)
            return Promise.Rejected(new Exception("Multi activations are not allowed"));

          if (shopProduct.Category.MultiActivations == 3)
          {
            foreach (ShopProduct product in activatedProducts)
              product.Activated = false;

            return Promise.Resolved();
          }

          return Promise.Rejected(new Exception("Your multi activation type is not common : " + shopProduct.Category.MultiActivations));
        });
      }

      return disableOthersIfNeeded.Then(() =>
      {
        // The flag is set locally first. The activate request runs in the background and its
        // returned product is later added to the catalogue obtained from ShopSDK, while this chain
        // continues with GetCatalogue straight away.
        shopProduct.Activated = true;
        DataLoader.GetOne<ShopProduct>("/shop/product/activate", "product", data).Then(product =>
        {
          return ShopSDK.GetCatalogue(false, false, true).Then(catalogue =>
          {
            return catalogue.AddProduct(product);
          });
        });

        return GetCatalogue();
      }).Then((ShopCatalogue catalogue) =>
      {
        // Saving here stores both the new Activated flag and any products switched off above.
        catalogue.Save();

        return Promise<ShopProduct>.Resolved(shopProduct);
      });
    }

    public static IPromise<ShopProduct> UseProduct(ShopProduct shopProduct, int quantity = 1)
    {
      // Reads the owned quantity from the catalogue's copy of the product, not from the object
      // passed in.
      return GetProduct(shopProduct.CategoryId, shopProduct.ProductId).Then<ShopCatalogue>((ShopProduct product)=> {

        // Throwing here stops the chain before the use request is sent and before the local count
        // is lowered.
        if (product.Quantity < quantity)
          throw new Exception("Trying to consume more products than owned");

        JSONObject data = new JSONObject();
        data.Add("category_id", shopProduct.CategoryId);
        data.Add("product_id", shopProduct.ProductId);
        data.Add("quantity", quantity);

        // Sent without being awaited; the server's updated product is added to the catalogue when
        // it arrives.
        DataLoader.GetOne<ShopProduct>("/shop/product/use", "product", data).Then(updatedProduct =>
        {

          return ShopSDK.GetCatalogue(false, false, true).Then(catalogue =>
          {
             return catalogue.AddProduct(updatedProduct);
          });
        });

        return GetCatalogue();
      }).Then(catalogue =>
      {
        ShopProductRef shopProductRef = shopProduct.GetProductRef();
        // A negative quantity makes AddProductQuantity subtract: owning 3 and using 2 leaves 1
        // locally.
        shopProductRef.Quantity = -quantity;

        bool saveLocal = true;

        return catalogue.AddProductQuantity(shopProductRef, doSave: saveLocal);
      });
    }

    #endregion

    #region ShopCase
    /// <summary>
    /// Adds each product to the catalogue, starting all the AddProduct calls at once, and resolves
    /// only after every one of them has resolved.
    /// </summary>
    public static IPromise<List<ShopProduct>> UpdateProducts(List<ShopProduct> newProducts)
    {
      return GetCatalogue().Then(shopCatalogue =>
      {
        List<IPromise<ShopProduct>> promises = new List<IPromise<ShopProduct>>();
        foreach (ShopProduct product in newProducts)
          promises.Add(shopCatalogue.AddProduct(product));

        return Promise<ShopProduct>.All(promises).Then(products => products.ToList());
      });
    }

    public static IPromise<ShopCatalogue> LoadStartingInventory()
    {
      return ApplicationController.GetSelectedApplication().Then(application =>
      {
        return ShopSDK.GetCatalogue(false, false, true).Then(shopCatalogue =>
        {
          // Applications with no "shop" entry in their module config get the catalogue back
          // untouched.
          if (!application.ModulesConfig.ContainsKey("shop"))
            return Promise<ShopCatalogue>.Resolved(shopCatalogue);

          // The starting inventory is the id of a pack in the "product_packs" category. Each ref
          // in the pack's content sets (rather than adds to) that product's quantity, and the
          // catalogue is returned once all of them have finished.
          string startingInventory = (string)(application.ModulesConfig["shop"]["starting_inventory"]);

          return GetProduct<ShopProductPack>("product_packs", startingInventory).Then(productPack =>
          {
            List<IPromise<ShopProduct>> promises = new List<IPromise<ShopProduct>>();
            foreach (ShopProductRef pack in productPack.Content)
              promises.Add(shopCatalogue.SetProductQuantity(pack));

            return Promise<ShopProduct>.All(promises).Then<ShopCatalogue>(products => shopCatalogue);
          });
        });
      });
    }

    public static IPromise<ShopProduct> SetShopProductQuantity(ShopProduct shopProduct, int quantity = 1, CURRENCY compensationCurrency = CURRENCY.NONE)
    {
      return SetShopProductQuantity(shopProduct.CategoryId, shopProduct.ProductId, quantity, compensationCurrency);
    }

    public static IPromise<ShopProduct> SetShopProductQuantity(string categoryId, string productId, int quantity = 1, CURRENCY compensationCurrency = CURRENCY.NONE)
    {
      // Zero is accepted here, unlike UnlockShopProduct, which requires at least 1.
      if (quantity < 0) {
        return Promise<ShopProduct>.Rejected(new Exception("Quantity value can not be less than 0"));
      }

      JSONObject data = new JSONObject();
      data.Add("category_id", categoryId);
      data.Add("product_id", productId);
      data.Add("quantity", quantity);

      // The ref is built from the same JSON shape the server requests use, then resolved to the
      // catalogue product before TrySetProductQuantity is called.
      ShopProductRef shopProductRef = new ShopProductRef(data);

      return GetCatalogue().Then<ShopProduct>(catalogue =>
      {
        return shopProductRef.GetShopProduct().Then<ShopProduct>(product => {
          return catalogue.TrySetProductQuantity(product, shopProductRef.Quantity, compensationCurrency)
            .Then<ShopProduct>(offeredProduct => { return product; });
        });
      });
    }

    public static IPromise<ShopProduct> AddShopProductQuantity(ShopProduct shopProduct, int quantity = 1, CURRENCY compensationCurrency = CURRENCY.NONE)
    {
      // Resolves with the object passed in rather than a product read back from the
      // OfferedProduct.
      return UnlockShopProduct(shopProduct.CategoryId, shopProduct.ProductId, quantity, compensationCurrency)
        .Then<ShopProduct>(offeredProduct => { return shopProduct; });
    }

    public static IPromise<ShopProduct> AddShopProductQuantity(string categoryId, string productId, int quantity = 1, CURRENCY compensationCurrency = CURRENCY.NONE)
    {
      // This overload instead resolves the OfferedProduct back into its ShopProduct.
      return UnlockShopProduct(categoryId, productId, quantity, compensationCurrency)
        .Then(offeredProduct => offeredProduct.GetShopProduct().Then(product => product));
    }

    //skin
    public static JObject GetShopInfo()
    {
      return (JObject)JsonConvert.DeserializeObject((Resources.Load("test") as TextAsset).text);
    }
    public static void WriteToLocal(string content)
    {
      // Only the empty string returns early here.
      if (string.Empty == content)
        return;
      // Targets Resources/test.json under the application data path, and only when that file
      // already exists; the file is deleted and then recreated with the new content.
      FileInfo fileInfo = new FileInfo(UnityEngine.Application.dataPath + "/Resources/test.json");
      if(!fileInfo.Exists)
        return;
      fileInfo.Delete();
      StreamWriter writer = fileInfo.CreateText();
      writer.Write(content);
      writer.Close();
      writer.Dispose();
    }
    #endregion

    #region Multi edit

    public static IPromise<OfferedProduct> UnlockShopProduct(string categoryId, string productId, int quantity = 1, CURRENCY compensationCurrency = CURRENCY.NONE)
    {
      // Rejects quantities below 1 before the skin list or the server is touched.
      if (quantity < 1) {
        return Promise<OfferedProduct>.Rejected(new Exception("Quantity value can not be less than 1"));
      }

      // The product id is recorded in the local skin list first, whatever category it belongs to.
      AddSkin(productId);

      JSONObject data = new JSONObject();
      data.Add("category_id", categoryId);
      data.Add("product_id", productId);
      data.Add("quantity", quantity);

      // Sent without being awaited; the local catalogue is updated below through
      // TryAddProductQuantity, independently of the server's reply.
      DataLoader.GetOne<ShopProduct>("/signed/shop/product/unlock", "product", data);

      JSONObject shopProductData = new JSONObject();
      shopProductData.Add("category_id", categoryId);
      shopProductData.Add("product_id", productId);
      shopProductData.Add("quantity", quantity);

      ShopProductRef shopProductRef = new ShopProductRef(shopProductData);

      return GetCatalogue().Then<OfferedProduct>(catalogue =>
      {
        return shopProductRef.GetShopProduct().Then<OfferedProduct>(product => {
          return catalogue.TryAddProductQuantity(product, shopProductRef.Quantity, compensationCurrency);
        });
      });
    }

    /// <summary>
    /// The whole list goes to the server in one background request, while the local catalogue
    /// applies each ref one after another.
    /// </summary>
    public static IPromise<List<ShopProduct>> UnlockMultipleShopProducts(List<ShopProductRef> listShopProductRefs, CURRENCY compensationCurrency = CURRENCY.NONE)
    {
      JSONObject data = new JSONObject();
      data.Add("products", listShopProductRefs.ConvertIntoJSONArray());

      DataLoader.GetList<ShopProduct>("/signed/shop/product/unlock/multiple", "products", data);

      return GetCatalogue().Then<List<ShopProduct>>(catalogue =>
      {
        return UnlockMultipleShopProductSequential(catalogue, listShopProductRefs, compensationCurrency);
      });
    }

    /// <summary>
    /// Recursive helper: each step adds the quantity of the ref at index without saving, then calls
    /// itself with index + 1. Once index passes the end, the catalogue is saved once and the
    /// collected products are returned. With three refs, three updates run in order, followed by a
    /// single Save.
    /// </summary>
    internal static IPromise<List<ShopProduct>> UnlockMultipleShopProductSequential(ShopCatalogue catalogue, List<ShopProductRef> listShopProductRefs, CURRENCY compensationCurrency, List<ShopProduct> shopProducts = null, int index = 0)
    {
      if (shopProducts == null)
        shopProducts = new List<ShopProduct>();

      if (index >= listShopProductRefs.Count)
      {
        catalogue.Save();
        return Promise<List<ShopProduct>>.Resolved(shopProducts);
      }

      return catalogue.AddProductQuantity(listShopProductRefs[index], doSave: false, compensationCurrency: compensationCurrency, returnNullForNoUpdate: false).Then(shopProduct =>
      {
        // Null results are skipped, so the returned list can be shorter than the input.
        if (shopProduct != null)
          shopProducts.Add(shopProduct);

        return UnlockMultipleShopProductSequential(catalogue, listShopProductRefs, compensationCurrency, shopProducts, index + 1);
      });
    }

    public static void AddSkin(string name)
    {

      List<string> skins = GetSkins();
      // Empty names and names already in the list are ignored, so this method never adds a
      // duplicate.
      if (string.Empty == name || skins.Contains(name))
        return;

      skins.Add(name);

      DataSave.Set<List<string>>("skins", skins);
    }

    /// <summary>
    /// On first use, when nothing is stored under "skins", a list holding only "default" is created
    /// and saved.
    /// </summary>
    public static List<string> GetSkins()
    {
      List<string> skins = DataSave.Get<List<string>>("skins", null);
      if (null == skins)
      {
        skins = new List<string>();

        skins.Add("default");

        DataSave.Set<List<string>>("skins", skins);
      }
      return skins;
    }

    /// <summary>
    /// Returns 1 if the name is in the skin list and 0 otherwise; the loop checks every entry
    /// without stopping early.
    /// </summary>
    public static int GetSkinExists(string name)
    {
      List<string> skins = GetSkins();
      int exists = 0;
      foreach (var skin in skins)
      {
        if (name == skin)
        {
          exists = 1;
        }
      }
      return exists;
    }
    #endregion

  }
}
