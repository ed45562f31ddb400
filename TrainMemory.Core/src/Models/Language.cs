/*
 * Value object for a language string such as "EN" or "EN-RU": the part before the hyphen is
 * `Primary` and the part after is `Secondary` (the translation language). Two instances are equal
 * when all three strings match, and the hash combines the same three strings so it agrees with
 * `Equals`.
 */
using System;
using System.Linq;

namespace TrainMemory.Core.Models
{
    public class Language
    {
        public Language(string fullLang)
        {
            InitLanguages(fullLang);
        }

        public string Full { get; private set; }
        public string Primary { get; private set; }
        public string Secondary { get; private set; }
        public bool IsEmpty => string.IsNullOrEmpty(Full);
        public bool HasTranslation => !string.IsNullOrEmpty(Secondary);

        public override bool Equals(object obj)
        {
            var other = obj as Language;
            if (other == null)
                return false;
            return other.Full == this.Full &&
                other.Primary == this.Primary &&
                other.Secondary == this.Secondary;
        }

        public override int GetHashCode()
        {
            return (Full?.GetHashCode() ?? 0) ^ (Primary?.GetHashCode() ?? 0) ^ (Secondary?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// "EN-RU" gives Primary "EN" and Secondary "RU"; "EN" leaves Secondary null; anything
        /// after a second hyphen is ignored. A null or empty input returns early, so Primary stays
        /// null.
        /// </summary>
        private void InitLanguages(string fullLang)
        {
            Full = fullLang;
            if (IsEmpty) return;

            var langs = fullLang.Split('-');
            Primary = langs[0];
            if (langs.Count() > 1)
                Secondary = langs[1];
        }
    }
}
