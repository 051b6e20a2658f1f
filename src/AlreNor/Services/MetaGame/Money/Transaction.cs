/*
 * Holds one currency transaction as exchanged with the server: the wallet balance after it, the
 * currency, the signed amount, its source and its date. Init reads the JSON form and ToJSON writes
 * it back in the same shape. The transaction details sit under coin_transactions, and the balance
 * sits under a key that depends on the currency.
 */
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.DevTools;
using AlreNor.Services.UI.UltimateConsole;
using RSG;

namespace AlreNor.Services.MetaGame.Money
{
	public class Transaction : JSONBasedClass
	{
		public CURRENCY Currency { get; private set; }

		public int Balance { get; private set; }

		public int Amount { get; private set; }

		public TransactionSource TransactionSource { get; private set; }

		public DateTime Date { get; private set; }

		public Transaction() : base()
		{
		}
		public Transaction(JSONObject json) : base()
		{
			Init(json);
		}

		public Transaction(CURRENCY currency, int amount, TransactionSource transactionSource)
		{
			Currency = currency;
			Amount = amount;
			TransactionSource = transactionSource;
			Date = DateTime.Now;
		}

		public override void Init(JSONObject json)
		{
			// Only the first balance key present is read, checked in the order coins,
			// premium_currency, soft_currency. If none is present, Balance and Currency keep their
			// previous values.
			if (json["coins"])
			{
				Balance = json["coins"].AsInt;
				Currency = CURRENCY.COINS;
			}
			else if (json["premium_currency"])
			{
				Balance = json["premium_currency"].AsInt;
				Currency = CURRENCY.PREMIUM;
			}
			else if (json["soft_currency"])
			{
				Balance = json["soft_currency"].AsInt;
				Currency = CURRENCY.SOFT;
			}

			var transaction = json["coin_transactions"].AsObject;
			Amount = transaction["amount"].AsInt;
			TransactionSource = (TransactionSource)transaction["source"].AsInt;
			// The date is a count of seconds added to the Unix epoch; ToJSON reverses this by
			// subtracting the same epoch and truncating to whole seconds.
			Date = new DateTime(1970, 1, 1).AddSeconds(transaction["date"].AsInt);
		}

		public override JSONObject ToJSON()
		{
			var value = new JSONObject().Accumulate("coin_transactions",
			new JSONObject()
			.Accumulate("amount", Amount)
			.Accumulate("source", (int)TransactionSource)
			.Accumulate("date", (Int32)(Date.Subtract(new DateTime(1970, 1, 1))).TotalSeconds));

			if (Currency == CURRENCY.COINS)
				value["coins"] = Balance;
			if (Currency == CURRENCY.PREMIUM)
				value["premium_currency"] = Balance;
			if (Currency == CURRENCY.SOFT)
				value["soft_currency"] = Balance;

			return value;
		}

	}
}
