/*
 * Returns strings by id and produces a Word for a Language.
 */
using TrainMemory.Core.Models;

namespace TrainMemory.Core.Services
{
    public interface ILocalizer
    {
        string GetString(string id);

        Word Localize(Word word, Language language);
    }
}
