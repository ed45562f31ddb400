/*
 * SQLite-mapped word row with one stored column per language code. `Language`, `OriginalText` and
 * `TranslatedText` are `[Ignore]` fields filled at runtime by the localizer. `Text` shows the
 * original, followed by the translation in brackets when one exists.
 */
using SQLite;
using System;

namespace TrainMemory.Core.Models
{
    public class Word
    {
        private string _imageUrl;

        [PrimaryKey, AutoIncrement]
        public int WordId { get; set; }
        public string Text => string.IsNullOrEmpty(TranslatedText) ?
            OriginalText : OriginalText + " (" + TranslatedText + ")";
        [Ignore] public Language Language { get; set; }
        [Ignore] public string OriginalText { get; set; }
        [Ignore] public string TranslatedText { get; set; }
        public string EN { get; set; }
        public string RU { get; set; }
        public string ES { get; set; }
        public string HI { get; set; }
        public string PT { get; set; }
        public string ID { get; set; }
        public string DE { get; set; }
        public string BN { get; set; }
        public string FR { get; set; }
        public string IT { get; set; }
        public string VI { get; set; }
        public string ZH { get; set; }

        /// <summary>
        /// When no URL is set, a name is derived from the translated text, or the original if there
        /// is none. It is lowercased, and spaces, brackets, slashes and hyphens become underscores:
        /// "Traffic light" gives "traffic_light.jpeg". The result is cached in `_imageUrl`, so
        /// later text changes do not alter it. At least one of the two texts must be non-null.
        /// </summary>
        public string ImageUrl
        {
            set {
                _imageUrl = value;
            }
            get
            {
                if(string.IsNullOrEmpty(_imageUrl))
                {
                    var imgName = string.IsNullOrEmpty(TranslatedText) ?
                        OriginalText : TranslatedText;
                    imgName = imgName.ToLower();
                    imgName = imgName.Replace(" ", "_").Replace("(", "_")
                        .Replace(")", "_").Replace("/", "_").Replace("\\", "_")
                        .Replace("-", "_");
                    _imageUrl = imgName + ".jpeg";
                }
                return _imageUrl;
            }
        }

        public int CategoryId { get; set; }
    }
}
