/*
 * Pairs the shop products granted as an achievement reward with the user profile, read from the
 * "products" array and the "profile" object and written back under the same keys. Init reads both
 * keys without checking that they exist, and ToJSON adds each product to a new array.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
	public class AchievementReward : JSONBasedClass
	{
		public List<ShopProduct> Products
		{
			get;
			private set;
		}

		public SelfUser User
		{
			get;
			private set;
		}

		public AchievementReward()
		{
		}

		public AchievementReward(List<ShopProduct> products, SelfUser user)
		{
			Products = products;
			User = user;
		}

		public override void Init(JSONObject json)
		{
			Products = (json["products"].AsArray).ConvertIntoList<ShopProduct>();
			User = (json["profile"].AsObject).ConvertInto<SelfUser>();
		}

		public override JSONObject ToJSON()
		{
			var productsJSONArray = new JSONArray();
			foreach (var product in Products)
				productsJSONArray.Add(product);

			var json = new JSONObject();
			json.Add("products", productsJSONArray);
			json.Add("profile", User);

			return json;
		}
	}
}
