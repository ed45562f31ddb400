/*
 * One id/text pair from a localization JSON file.
 */
namespace TrainMemory.Core.Models
{
    public class LocalizedString
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }
}
