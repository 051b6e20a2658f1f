/*
 * Gives a button that earns or pays the typed amount of one non-IAP currency, sending positive
 * values to MoneyController.Earn and negative ones to Pay.
 */
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.UI.UltimateConsole;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Money.Unity
{
	public class WalletModifierComponent : MonoBehaviour
	{
		public Text CurrencyName;
		public InputField InputField;
		public Button AddButton;

		public CURRENCY Currency;


		void Start()
		{
			if (Currency == CURRENCY.IAP) {
				ShellLog.Log("Wallet modifiers cannot be setup for IAP");
				return;
			}

			if (CurrencyName != null)
				CurrencyName.text = Currency.ToString ();

			if (AddButton != null)
				AddButton.onClick.AddListener (delegate {
					if (InputField == null)
						return;

					// int.Parse throws on text that is not a whole number. Example: -15 calls Pay
					// with 15, and 0 does nothing.
					var value = int.Parse (InputField.text);
					if (value == 0)
						return;
					else if (value > 0) 
					{
						MoneyController.Earn(Currency, value);
					} else {
						MoneyController.Pay(Currency, -value);
					}
				});
		}
	}
}
