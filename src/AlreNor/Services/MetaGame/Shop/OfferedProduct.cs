/*
 * Pairs a shop product reference with an optional money transaction, read from and written to the
 * "transaction" key of the product's JSON. HasMoneyCompensation is true exactly when a Transaction
 * is present.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.MetaGame.Shop
{
	public class OfferedProduct : ShopProductRef
	{
		public Transaction Transaction { get; set; }
		public bool HasMoneyCompensation
		{
			get { return Transaction != null; }
		}

		public OfferedProduct() : base()
		{
		}

		public OfferedProduct(ShopProductRef product, Transaction transaction)
			: base()
		{
			// The source product is copied by serializing it and running the base Init, which
			// skips the transaction key. The transaction passed in is then set explicitly.
			base.Init(product.ToJSON());
			this.Transaction = transaction;
		}

		public OfferedProduct(JSONObject json)
			: this()
		{
			this.Init(json);
		}

		public override void Init(JSONObject json)
		{
			base.Init(json);
			JSONObject transactionJSON = json["transaction"].AsObject;
			// When AsObject gives null, Transaction is set to null, so HasMoneyCompensation
			// becomes false.
			this.Transaction = transactionJSON == null ? null : new Transaction(transactionJSON);
		}

		public override JSONObject ToJSON()
		{
			JSONObject json = base.ToJSON();
			json.Add("transaction", Transaction);
			return json;
		}
	}
}
