/*
 * Changes the local player's currency balance first and resolves at once with the new wallet. It
 * then posts the same change to the server and overwrites the local balance with the balance the
 * server returns. Each local change and each server balance fires a "<currency>WalletChanged"
 * event carrying the new WalletView, which wallet UI listens for. Payments reuse the earning path
 * with a negated amount, so a failed local update rejects the promise before any request is sent.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Libs.JSON;
using RSG;
using AlreNor.Services.DevTools.Request;
using Shell.AlreNorSDK.Services.MetaGame.Shop.Model;

namespace AlreNor.Services.MetaGame.Money
{
	public static class MoneyController
	{
		//WITHOUT WAY BACK CHECK
		public static IPromise<WalletView> Earn(CURRENCY currency, int amount, TransactionSource cause = TransactionSource.NONE)
		{
			// The server request is started inside this callback but not returned, so the promise
			// resolves with the local wallet without waiting for the server. The server balance
			// arrives later through SetWalletBalance.
			return MockEarning(currency, amount)
				.Then(walletView =>
				{
					var timestamp = DataCache.GetTimeStamp();
					var request = new JSONObject();
					request.Add("amount", amount);
					request.Add("source", (int)cause);
					request.Add("timestamp", timestamp);
					request.Add("amountKey", Encryption.Encrypt(amount, timestamp));
					request.Add("currency", CURRENCY_METHODS.GetString(currency));

					DataLoader.GetOne<Transaction>("/money_transaction/earn", "transaction", request, null, true, null, false, true).Then(transaction =>
					{
						SetWalletBalance(currency, transaction.Balance);
					});


					return walletView;
				});
		}

		public static IPromise<WalletView> Pay(CURRENCY currency, int amount, TransactionSource cause = TransactionSource.NONE)
		{
			return MockPayment(currency, amount)
				.Then(walletView =>
				{
					var timestamp = DataCache.GetTimeStamp();
					var request = new JSONObject();
					request.Add("amount", amount);
					request.Add("source", (int)cause);
					request.Add("timestamp", timestamp);
					request.Add("amountKey", Encryption.Encrypt(amount, timestamp));
					request.Add("currency", CURRENCY_METHODS.GetString(currency));

					DataLoader.GetOne<Transaction>("/money_transaction/pay", "transaction", request, null, true, null, false, true).Then(transaction =>
					{
						SetWalletBalance(currency, transaction.Balance);
					});

					return walletView;
				}).Catch(error =>
				{
					return Promise<WalletView>.Rejected(error);
				});
		}

		public static IPromise<WalletView> MockPayment(CURRENCY currency, int amount)
		{
			// Example: MockPayment(COINS, 30) calls MockEarning(COINS, -30).
			return MockEarning(currency, -amount);
		}
		public static IPromise<WalletView> MockEarning(CURRENCY currency, int amount)
		{
			SelfUser localUser = Account.GetMyLocalProfile();

			try
			{
				localUser.AddToWallet(currency, amount);
			}
			catch (Exception e)
			{
				// An exception from AddToWallet becomes a rejected promise, and no event is fired.
				return Promise<WalletView>.Rejected(e.GetBaseException());
			}

			var walletView = localUser.GetWallet(currency);

			// With CURRENCY.COINS the event name is "COINSWalletChanged", the same name
			// WalletComponent builds for its listener.
			EventDispatcher.Trigger(currency + "WalletChanged", walletView);

			return Promise<WalletView>.Resolved(walletView);
		}

		public static IPromise<WalletView> SetWalletBalance(CURRENCY currency, int balance)
		{
			SelfUser localUser = Account.GetMyLocalProfile();

			localUser.SetWalletBalance(currency, balance);

			WalletView wallet = localUser.GetWallet(currency);

			EventDispatcher.Trigger(currency + "WalletChanged", wallet);

			return Promise<WalletView>.Resolved(wallet);

		}

		public static IPromise<WalletView> GetWallet(CURRENCY currency)
		{
			return Promise<WalletView>.Resolved(Account.GetMyLocalProfile().GetWallet(currency));
		}
		public static IPromise<Dictionary<CURRENCY, WalletView>> GetWallets()
		{
			return Promise<Dictionary<CURRENCY, WalletView>>.Resolved(Account.GetMyLocalProfile().GetWallets());
		}
	}
}
