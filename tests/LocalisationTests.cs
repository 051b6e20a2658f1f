/*
 * Loads translation files with LocalizedTranslate.Init and two frames, then reads keys in the
 * system language, in a given code, or through LocalizedTextBehaviour. An unknown key comes back
 * unchanged, and a language without an entry falls back to English, as the fr lookup in the first
 * test shows.
 */
using AlreNor.Services.DevTools.Language;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 28: translations (LocalizedTranslate), the localized text component and language codes.
	public class LocalisationTests : GameTest
	{
		const string Coins = "challenges.challenge.coin";

		static void Load(string path)
		{
			LocalizedTranslate.Init(null, path);
			Host.Frames(2);
		}

		[Fact]
		public void TranslationsComeInTheSystemLanguageWithEnglishAsFallback()
		{
			Host.SystemLanguage = SystemLanguage.Chinese;
			Load("Language/translations.json");

			Assert.Equal("收集{0}枚金币", LocalizedTranslate.GetLocalized(Coins));
			Assert.Equal("Collect {0} coins", LocalizedTranslate.GetLocalized(Coins, "fr"));
			Assert.Equal("unknown.key", LocalizedTranslate.GetLocalized("unknown.key"));
			// The back-end language code reads en even though the system language is set to
			// Chinese.
			Assert.Equal("en", LanguageConverter.GetSystemLanguageFormatedForBack());
		}

		[Fact]
		public void ALocalizedTextShowsItsTranslationFormattedAndCased()
		{
			Load("Language/translations.json");
			Text text = null;
			LocalizedTextBehaviour localized = null;
			Host.Build(() =>
			{
				var go = new GameObject("Goal");
				text = go.AddComponent<Text>();
				localized = Inspector.Set(go.AddComponent<LocalizedTextBehaviour>(), "LocalizedKey", Coins, "UsesEndedValue", true,
					"DefaultValue", "5", "CaseType", TEXTCASE_TYPE.UPPER_CASE);
			});

			Host.Step();
			// UsesEndedValue with DefaultValue 5 fills {0}, and SetValue(12) rewrites the text at
			// once, without another step.
			Assert.Equal("COLLECT 5 COINS", text.text);
			localized.SetValue(12);
			Assert.Equal("COLLECT 12 COINS", text.text);
		}

		[Fact]
		public void NestedKeysJoinEveryLevel()
		{
			Tk.UseStreamingAssets(SaveFolder, ("nested.json",
				"{\"menu\":{\"title\":{\"en\":\"Menu\",\"fr\":\"Le menu\"}},\"shop\":{\"hat\":{\"title\":{\"en\":\"Hat\"}}}}"));
			Load("nested.json");

			// Nested objects join their keys with underscores, so menu, title and fr are read as
			// menu_title in fr.
			Assert.Equal("Le menu", LocalizedTranslate.GetLocalized("menu_title", "fr"));
			Assert.Equal("Hat", LocalizedTranslate.GetLocalized("shop_hat_title", "en"));
		}
	}
}
