/*
 * Keeps the texts of a linked AmountCurrencyComponent in step with the local wallet for one
 * currency. It copies its Currency into that component, shows the current amount and currency
 * name, and redraws whenever the matching WalletChanged event fires.
 */
using UnityEngine;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.MetaGame.Money.Unity
{
	public class WalletComponent : ComponentListenerRef
	{
		public CURRENCY Currency;

		public AmountCurrencyComponent AmountCurrencyComponent;


		private void Awake()
		{
			if (this.AmountCurrencyComponent != null)
				this.AmountCurrencyComponent.Currency = Currency;

			Refresh();

            // The event payload is ignored; Refresh rereads the wallet from MoneyController.
            EventDispatcher.Listen<WalletView>(this, Currency + "WalletChanged", a =>
			{
				Refresh();
			});
		}

		private void Refresh()
		{
			if (this.AmountCurrencyComponent == null)
				return;

			MoneyController.GetWallet(Currency).Then(wallet =>
			{
				if (this.AmountCurrencyComponent.CurrencyAmount != null)
					this.AmountCurrencyComponent.CurrencyAmount.text = wallet.Amount.ToString();

				if (this.AmountCurrencyComponent.CurrencyName != null)
					this.AmountCurrencyComponent.CurrencyName.text = wallet.Currency.ToString();

			}).Catch(e =>
			{
				ShellLog.Log(e);
			});
		}
	}
}
