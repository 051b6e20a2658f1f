/*
 * Checks the coin wallet through its controller. One test wires a wallet display to a text field
 * and watches the balance text follow an earning. The other shows that paying more than the
 * balance fails with an error and leaves the stored amount unchanged.
 */
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Money.Unity;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	public class MoneyTests : MetaGameTest
	{
		// Job 42: earning coins shows the new balance in the wallet display, through the "COINSWalletChanged" event.
		[Fact]
		public void EarnShowsInWalletComponent()
		{
			Text amount = null;
			Host.Build(() =>
			{
				var go = new GameObject("Wallet");
				var display = go.AddComponent<AmountCurrencyComponent>();
				amount = new GameObject("Amount").AddComponent<Text>();
				display.CurrencyAmount = amount;
				var wallet = go.AddComponent<WalletComponent>();
				wallet.Currency = CURRENCY.COINS;
				wallet.AmountCurrencyComponent = display;
			});
			// One step lets the built components start, so the display shows the starting balance
			// of 0 before anything is earned.
			Host.Step();
			Assert.Equal("0", amount.text);

			Await(MoneyController.Earn(CURRENCY.COINS, 100));
			Host.Step();

			Assert.Equal("100", amount.text);
		}

		[Fact]
		public void PayBeyondBalanceIsRejectedAndKeepsBalance()
		{
			Await(MoneyController.Earn(CURRENCY.COINS, 50));

			var error = AwaitError(MoneyController.Pay(CURRENCY.COINS, 80));

			Assert.Contains("enough", error.Message);
			Assert.Equal(50, Account.GetMyLocalProfile().GetWallet(CURRENCY.COINS).Amount);
		}
	}
}
