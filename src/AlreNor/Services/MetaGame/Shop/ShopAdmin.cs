/*
 * Admin-side shop operations. Reads pass the admin flag to ShopSDK. Each create, update or asset
 * call posts to an admin endpoint through DataLoader, which may upload a FormFile, and parses the
 * reply's root object. It then merges the result into the admin catalogue, which saves itself when
 * something changed. Asset calls also keep the local asset-bundle files under the streaming assets
 * "medias" folder in step with the server: an uploaded bundle is moved there after adding or
 * updating, and a removed asset's bundle file is deleted.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using RSG;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
	public static class ShopAdmin
	{
		public static IPromise<ShopCatalogue> SyncCatalogue()
		{
			// The admin flag makes ShopSDK work on the admin catalogue and its ADMIN_CACHE_KEY
			// cache entry rather than the player one.
			return ShopSDK.SyncCatalogue(true);
		}

		public static IPromise<ShopCatalogue> GetCatalogue(bool forceReset = false)
		{
			// forceReset is forwarded so a caller can ask ShopSDK to reload the admin catalogue
			// instead of reusing what it holds.
			return ShopSDK.GetCatalogue(true, forceReset, false);
		}

		public static IPromise<List<ShopCategory>> GetCategories()
		{
			return ShopSDK.GetCategories(true);
		}

		public static IPromise<ShopCategory> GetCategory(string categoryId)
		{
			return ShopSDK.GetCategory(categoryId, true);
		}

		public static IPromise<ShopProduct> GetProduct(string categoryId, string productId)
		{
			return ShopSDK.GetProduct(categoryId, productId, true);
		}

		/// <summary>
		/// The server reply's "category" object becomes the result. It is added to the admin
		/// catalogue, or merged into an existing category with the same id, before the promise
		/// resolves with the parsed category.
		/// </summary>
		public static IPromise<ShopCategory> CreateCategory(JSONObject categoryJSON)
		{
			return DataLoader.GetOne<ShopCategory>(
				"/admin/shop/category/create",
				"category",
				categoryJSON,
				adminUse: true)
				.Then(category =>
				{
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
						shopCatalogue.AddCategory(category, true);
						return category;
					});
				});
		}

		/// <summary>
		/// Same flow as CreateCategory except for the endpoint; AddCategory handles both the new-id
		/// and the existing-id case.
		/// </summary>
		public static IPromise<ShopCategory> UpdateCategory(JSONObject categoryJSON)
		{
			return DataLoader.GetOne<ShopCategory>(
				"/admin/shop/category/update",
				"category",
				categoryJSON,
				adminUse: true)
				.Then(category =>
				{
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
						shopCatalogue.AddCategory(category, true);
						return category;
					});
				});
		}

		/// <summary>
		/// The promise resolves with whatever AddProduct returns, which is the catalogue's stored
		/// instance for that product id rather than the object parsed from the reply.
		/// </summary>
		public static IPromise<ShopProduct> CreateProduct(JSONObject productJSON, FormFile file)
		{
            string url = "/admin/shop/product/create";
            string rootObj = "product";
			return DataLoader.GetOne<ShopProduct>(
                url,
                rootObj,
                productJSON,
                adminUse: true,
                file: file)
				.Then(product =>
				{
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
						return shopCatalogue.AddProduct(product, isAdmin: true);
					});
				});
		}

		public static IPromise<ShopProduct> UpdateProduct(JSONObject productJSON, FormFile file)
		{
			string url = "/admin/shop/product/update";
			string rootObj = "product";
			return DataLoader.GetOne<ShopProduct>(
				url,
				rootObj,
				productJSON,
				adminUse: true,
				file: file)
				.Then(product =>
				{
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
						return shopCatalogue.AddProduct(product, isAdmin: true);
					});
				});
		}

		/// <summary>
		/// The request identifies the product by category and product id and sends the new asset's
		/// id and source type, with the uploaded file. After the reply is merged into the
		/// catalogue, an "assetbundle" upload is moved into streaming assets. This uses the
		/// catalogue product, so the asset's bundle URL comes from the server reply.
		/// </summary>
		public static IPromise<ShopProduct> AddAsset(
            ShopProduct product,
			string assetId,
			string assetType,
			FormFile file)
        {
			JSONObject requestJSON = new JSONObject();
			requestJSON.Add("category_id", product.CategoryId);
			requestJSON.Add("product_id", product.ProductId);
			requestJSON.Add("asset_id", assetId);
			requestJSON.Add("source_type", assetType);

			return DataLoader.GetOne<ShopProduct>(
                "/admin/shop/product/asset/add",
				"product",
				requestJSON,
				adminUse: true,
				file: file)
                .Then(newProduct =>
                {
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
                        return shopCatalogue.AddProduct(newProduct, true);
					})
                    .Then(catalogueProduct =>
                    {
                        if (assetType == "assetbundle")
                        {
                            MoveAssetBundle(file, catalogueProduct, assetId);
                        }
                        return catalogueProduct;
                    });
                });
		}

        /// <summary>
        /// Mirrors AddAsset against the update endpoint, including the local move of an
        /// "assetbundle" upload.
        /// </summary>
        public static IPromise<ShopProduct> UpdateAsset(
            ShopProduct product, 
            string assetId, 
            string assetType,
            FormFile file)
        {
			JSONObject requestJSON = new JSONObject();
			requestJSON.Add("category_id", product.CategoryId);
			requestJSON.Add("product_id", product.ProductId);
			requestJSON.Add("asset_id", assetId);
			requestJSON.Add("source_type", assetType);

			return DataLoader.GetOne<ShopProduct>(
				"/admin/shop/product/asset/update",
				"product",
				requestJSON,
				adminUse: true,
				file: file)
				.Then(newProduct =>
				{
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
						return shopCatalogue.AddProduct(newProduct, true);
					})
					.Then(catalogueProduct =>
					{
						if (assetType == "assetbundle")
						{
							MoveAssetBundle(file, catalogueProduct, assetId);
						}
						return catalogueProduct;
					});
				});
		}

        public static IPromise<ShopProduct> RemoveAsset(ShopProduct product, string assetId)
        {
			JSONObject requestJSON = new JSONObject();
			requestJSON.Add("category_id", product.CategoryId);
			requestJSON.Add("product_id", product.ProductId);
			requestJSON.Add("asset_id", assetId);

            // The bundle URL is read from the product passed in, before the request, because the
            // local file is deleted only after the reply is merged. If the asset or its URL is
            // absent, nothing is deleted.
            ShopProductAsset asset = product.GetAsset(assetId);
            string assetBundleURL = asset != null ? asset.URLAssetBundle : null;

			return DataLoader.GetOne<ShopProduct>(
				"/admin/shop/product/asset/remove",
				"product",
				requestJSON,
				adminUse: true)
				.Then(newProduct =>
				{
					return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
					{
						return shopCatalogue.AddProduct(newProduct, true);
					})
					.Then(catalogueProduct =>
					{
						RemoveAssetBundle(assetBundleURL);
						return catalogueProduct;
					});
				});
		}

		/// <summary>
		/// Unlike CreateProduct, the result of AddProduct is not waited on or returned; the promise
		/// resolves with the pack parsed from the "product_packs" root.
		/// </summary>
		public static IPromise<ShopProductPack> UpdateProductPack(
			JSONObject product, FormFile file)
		{
			string url = "/admin/product_packs/update";
			string rootObj = "product_packs";
			return DataLoader.GetOne<ShopProductPack>(
				url,
                rootObj,
				product,
				adminUse: true,
				file: file)
                .Then(productPack =>
                {
                    return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
                    {
                        shopCatalogue.AddProduct(productPack, true);
                        return productPack;
                    });
                });
		}

		public static IPromise<ShopProductPack> CreateProductPack(
			JSONObject product, FormFile file)
		{
			string url = "/admin/product_packs/create";
			string rootObj = "product_packs";
			return DataLoader.GetOne<ShopProductPack>(
				url,
                rootObj,
				product,
				adminUse: true,
				file: file)
                .Then(productPack =>
                {
                    return ShopSDK.GetCatalogue(true, false, true).Then(shopCatalogue =>
                    {
                        shopCatalogue.AddProduct(productPack, true);
                        return productPack;
                    });
                });
		}

        /// <summary>
        /// Runs only when the upload has a local Path and the merged asset has a bundle. The
        /// directory and file name come from the two parts returned by Media.GetAssetBundleInfos.
        /// For example, parts ("a", "b") move the upload to
        /// streamingAssetsPath/medias/a/b.assetbundle, creating the folder first if needed.
        /// </summary>
        private static void MoveAssetBundle(FormFile file, ShopProduct product, string assetId)
        {
            ShopProductAsset asset = product.GetAsset(assetId);
            if (file.Path != null && asset != null && asset.HasAssetBundle)
            {
                Tuple<string, string> abInfo = Media.GetAssetBundleInfos(asset.URLAssetBundle);
                string directory = Application.streamingAssetsPath + "/medias/" + abInfo.Item1;
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                System.IO.File.Move(
                    file.Path,
                    directory + "/" + abInfo.Item2 + ".assetbundle");
            }
        }

        /// <summary>
        /// Builds the same path layout as MoveAssetBundle. A null URL or a missing file leaves the
        /// disk untouched.
        /// </summary>
        private static void RemoveAssetBundle(string assetBundleURL)
        {
			if (assetBundleURL != null)
			{
				Tuple<string, string> abInfo = Media.GetAssetBundleInfos(assetBundleURL);
				string path = Application.streamingAssetsPath + "/medias/" +
					abInfo.Item1 + "/" + abInfo.Item2 + ".assetbundle";
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path);
				}
			}
		}
	}
}
