/*
 * Styles a currency display. It shows or hides the name label, sets the logo sprite from the
 * inspector setting matching Currency, and colours the amount, name and logo. Each of the three
 * takes either the shared CustomColor or the setting's BaseColor, chosen by its own flag. It sets
 * only looks; WalletComponent fills in the texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Services.DevTools.Event;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.MetaGame.Money.Unity
{
	public class AmountCurrencyComponent : MonoBehaviour
	{
		/// <summary>
		/// Entries are looked up by Currency and the first match wins, so any later duplicate entry
		/// for the same currency has no effect.
		/// </summary>
		public List<CurrencySetting> CurrencySettings = new List<CurrencySetting>();

		public bool ShowName = false;

		public Color CustomColor;
		public bool AmountUseCustomColor = false;
		public Text CurrencyAmount;

		public bool NameUseCustomColor = false;
		public Text CurrencyName;
		public bool LogoUseCustomColor = false;
		public Image CurrencyLogo;

		public CURRENCY Currency;


		void Start()
		{
			Init();
		}

		/// <summary>
		/// Calling Init again after changing Currency restyles the display.
		/// </summary>
		public void Init()
		{
			if (this.ShowName)
			{
				this.CurrencyName.gameObject.SetActive(true);
			}
			else
			{
				this.CurrencyName.gameObject.SetActive(false);
			}


			var activeSettings = GetCurrencySetting(Currency);

			CurrencyLogo.sprite = activeSettings.Logo;
			if (CurrencyAmount != null)
			{
				if (AmountUseCustomColor)
					CurrencyAmount.color = CustomColor;
				else
					CurrencyAmount.color = activeSettings.BaseColor;
			}

			if (CurrencyName != null)
			{
				if (NameUseCustomColor)
					CurrencyName.color = CustomColor;
				else
					CurrencyName.color = activeSettings.BaseColor;
			}

			if (CurrencyLogo != null)
			{
				if (LogoUseCustomColor)
					CurrencyLogo.color = CustomColor;
				else
					CurrencyLogo.color = activeSettings.BaseColor;
			}
		}

		/// <summary>
		/// Returns null when no entry matches the given currency.
		/// </summary>
		private CurrencySetting GetCurrencySetting(CURRENCY currency)
		{
			foreach (CurrencySetting settings in CurrencySettings)
			{
				if (settings.Currency == currency)
					return settings;
			}
			return null;
		}

		public CurrencySetting GetActiveSettings()
		{
			foreach (CurrencySetting settings in CurrencySettings)
			{
				if (settings.Currency == Currency)
					return settings;
			}
			return null;
		}

	}

	[System.Serializable]
	public class CurrencySetting
	{
		public CURRENCY Currency;
		public Color BaseColor;
		public Sprite Logo;
	}
}
