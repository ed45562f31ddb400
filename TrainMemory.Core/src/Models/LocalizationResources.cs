/*
 * Shape of a localization JSON file: a list of id/text pairs.
 */
using System.Collections.Generic;

namespace TrainMemory.Core.Models
{
    public class LocalizationResources
    {
        public IEnumerable<LocalizedString> Strings { get; set; }
    }
}
