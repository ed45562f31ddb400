/*
 * Loads the embedded JSON string table for the user's primary language once, in the constructor,
 * and serves lookups from it. Unknown ids give an empty string. `Localize` fills a word's runtime
 * text fields from its per-language columns, read by property name through reflection, lowercased,
 * and then blanks every stored language column except EN.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using System.Linq;
using TrainMemory.Core.Models;
using TrainMemory.Core.ViewModels;

namespace TrainMemory.Core.Services
{
    public class Localizer : ILocalizer
    {
        private readonly Dictionary<string, string> _dictionary;

        public Localizer()
        {
            var model = new UserSettingsViewModel();
            // The primary language picks the resource, so a language of "EN-RU" loads
            // "...LocalizationEN.json". A missing resource yields a null stream, which throws
            // `InvalidOperationException`.
            var resourceId = $"TrainMemory.Core.Localizations.Localization{model.Lang.Primary}.json";
            var assembly = Assembly.GetExecutingAssembly();

            using (var stream = assembly.GetManifestResourceStream(resourceId))
            {
                using (var reader = new StreamReader(stream ?? throw new InvalidOperationException()))
                {
                    var jsonText = reader.ReadToEnd();
                    var resources = JsonConvert.DeserializeObject<LocalizationResources>(jsonText);
                    // `ToDictionary` throws if two entries share an Id.
                    _dictionary = resources.Strings.ToDictionary(str => str.Id,
                        str => str.Text);
                }
            }
        }

        public string GetString(string id)
        {
            if (_dictionary.ContainsKey(id))
                return _dictionary[id];
            return string.Empty;
        }

        public Word Localize(Word word, Language language)
        {
            // `Language` overrides `Equals` but not `==`, so this compares references. An equal
            // but separate `Language` object still goes through full localization.
            if (word.Language == language)
            {
                return word;
            }
            word.Language = language;
            word.OriginalText = GetText(language.Primary, word);
            if (!string.IsNullOrEmpty(language.Secondary))
                word.TranslatedText = GetText(language.Secondary, word);
            // Runs after both texts are read; from then on only EN keeps its stored value on this
            // object.
            ClearRedundantTranslations(word);
            return word;
        }

        private string GetText(string lang, Word word)
        {
            // `lang` must be a language code matching a public `Word` property name, such as "RU".
            var propInfo = typeof(Word).GetProperty(lang, BindingFlags.Instance | BindingFlags.Public);
            var value = propInfo.GetValue(word);
            if (value == null)
                return null;
            else
                return value.ToString().ToLower();
        }

        private void ClearRedundantTranslations(Word word)
        {
            word.BN = string.Empty;
            word.DE = string.Empty;
            word.ES = string.Empty;
            word.FR = string.Empty;
            word.HI = string.Empty;
            word.ID = string.Empty;
            word.IT = string.Empty;
            word.PT = string.Empty;
            word.RU = string.Empty;
            word.VI = string.Empty;
            word.ZH = string.Empty;
        }
    }
}
