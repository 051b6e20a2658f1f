using AlreNor.Services.DevTools.Language;

namespace Challenges
{
    /// <summary>
    /// The challenge texts: the toolkit's translation of key (loaded from the translation file that
    /// ships in StreamingAssets) with args put in its {0}, {1}... The key itself comes back while
    /// the file is not loaded or has no such key.
    /// </summary>
    public static class Language
    {
        private const string TranslationFile = "Language/translations.json";

        public static string Get(string key, params object[] args)
        {
            LocalizedTranslate.Init(null, TranslationFile);
            return string.Format(LocalizedTranslate.GetLocalized(key), args);
        }
    }
}
