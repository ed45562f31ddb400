/*
 * Covers saved statistics and the app's language. Statistics show what was saved, and Clear sets
 * every value to zero. The language comes from the device culture on first launch (Russian, or
 * English for unsupported cultures) and is kept in saved settings across restarts.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TrainMemory.Core.ViewModels;
using TrainMemory.Core.Views;
using Xunit;

namespace TrainMemory.Tests
{
    public class SettingsTests : DeviceTest
    {
        [Fact]
        public Task StatisticsShowWhatWasSavedAndClearZeroesIt() => OnMain(() =>
        {
            Launch();
            var settings = Settings;
            settings.Score = 7;
            settings.AnswersCount = 8;
            settings.CorrectAnswers = 6;
            settings.IncorrectAnswers = 2;
            // 3725 seconds is 1 h 2 min 5 s, shown as "01:02:05"; accuracy is 6 correct of 8
            // answers, 75 %.
            settings.OverallTime = 3725;
            settings.Save();

            ChooseMenu("StatisticsPage");
            // ReadScreen gives the page's texts line by line, with buttons in brackets.
            Assert.Equal(new[]
            {
                "== Statistics ==", "Your score:", "7", "Overall time:", "01:02:05", "Accuracy:", "75", "%",
                "All answers:", "8", "Correct answers:", "6", "Incorrect answers:", "2", "[Clear]", "[OK]"
            }, ReadScreen());

            Tap("ButtonClear");
            // The regex keeps only numeric lines: score, time, accuracy and the three answer
            // counts, all zero after Clear.
            Assert.Equal(new[] { "0", "00:00:00", "0", "0", "0", "0" }, ReadScreen().Where(line => Regex.IsMatch(line, "^[0-9:]+$")));
            settings = Settings;
            Assert.Equal(0, settings.Score + settings.AnswersCount + settings.CorrectAnswers + settings.IncorrectAnswers + settings.OverallTime);

            Tap("ButtonOk");
            Assert.IsType<StartPage>(Screen);
        });

        [Fact]
        public Task RussianDeviceGetsRussianTextsAndWordsAndKeepsThem() => OnMain(() =>
        {
            Launch("ru-RU");
            Assert.Equal("RU", Settings.Lang.Full);
            Assert.Equal("== Игры на память ==", ReadScreen().First());

            ChooseMenu("RulesPage");
            Assert.Equal("Правила", Screen.Title);
            Assert.Contains("1. Запомнить картинки", ReadScreen());

            ChooseMenu("StartPage");
            SetScore(50);
            // A score of 50 is saved before the word game starts, and every option must be
            // lowercase Cyrillic.
            Tap("ButtonMemorizeWord");
            var step = (GuessStepViewModel)Screen.BindingContext;
            Assert.Equal("Шаг 1 из 10", step.StepDescription);
            Assert.All(step.Options, option => Assert.Matches("^[а-яё]+$", option.OptionText));

            // Restarting under en-US keeps Russian, because the first launch saved the language in
            // the same data folder.
            Restart("en-US");
            Assert.Equal("RU", Settings.Lang.Full);
            Assert.Equal("Игры на память", Screen.Title);
        });

        [Fact]
        public Task UnsupportedDeviceLanguageGetsEnglish() => OnMain(() =>
        {
            // German is not supported, so the app saves and shows English.
            Launch("de-DE");

            Assert.Equal("EN", Settings.Lang.Full);
            Assert.Equal("Memory games", Screen.Title);
            ChooseMenu("RulesPage");
            Assert.Contains("1. Memorize pictures", ReadScreen());
            Tap("ButtonOk");
            Assert.IsType<StartPage>(Screen);
        });
    }
}
