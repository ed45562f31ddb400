/*
 * Plays the memory games on the test device. A test taps a game button on the start page, then
 * drives each step with the page's navigation image, which starts, pauses and advances it. Options
 * are answered by tapping frames named after their index. Step reads the page's binding context,
 * so it only works while a game page is on screen. AnswerAll keeps answering until the step leaves
 * InProgress, and TapNavigation waits out the page's guard against double taps.
 */
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TrainMemory.Core.Game;
using TrainMemory.Core.ViewModels;
using TrainMemory.Core.Views;
using Xamarin.Forms;
using Xunit;

namespace TrainMemory.Tests
{
    public class GameTests : DeviceTest
    {
        /// <summary>
        /// Throws InvalidCastException once the screen is no longer a game page, for example the
        /// finish page.
        /// </summary>
        private GuessStepViewModel Step => (GuessStepViewModel)Screen.BindingContext;

        /// <summary>
        /// Each row gives the start-page button, the game page's title and the answers in a full
        /// game. For pictures, 45 correct answers on a starting score of 500 give 545 on the finish
        /// page and in saved settings.
        /// </summary>
        [Theory]
        [InlineData("ButtonMemorizePicture", "Memorize pictures", 45)]
        [InlineData("ButtonMemorizeNumber", "Memorize numbers", 90)]
        [InlineData("ButtonMemorizeShape", "Memorize shapes", 120)]
        [InlineData("ButtonMemorizeWord", "Memorize words", 90)]
        [InlineData("ButtonFindPairs", "Find pairs", 20)]
        [InlineData("ButtonMemorizeDecimal", "Memorize decimals", 90)]
        [InlineData("ButtonMemorizeColor", "Memorize colors", 45)]
        [InlineData("ButtonMemorizeMix", "Memorize mix", 120)]
        [InlineData("ButtonMemorizePartShape", "Memorize picture places", 45)]
        public Task GamePlayedThroughToTheFinishPage(string button, string title, int answers) => OnMain(async () =>
        {
            Launch();
            SetScore(500);
            Tap(button);
            var game = Screen;
            Assert.Equal(title, game.Title);

            // Each navigation tap moves the game on: a Default step starts, and a finished step
            // leads to the next one. The loop ends when a tap opens another page. Only steps in
            // progress are answered.
            while (Screen == game)
            {
                await TapNavigation();
                if (Screen == game && Step.State == StepState.InProgress)
                    AnswerAll();
            }

            Assert.IsType<FinishPage>(Screen);
            // ReadScreen returns a list of lines, so the answer count and the new score must each
            // appear as a whole line.
            Assert.Contains(answers.ToString(), ReadScreen());
            Assert.Contains((500 + answers).ToString(), ReadScreen());
            Tap("ButtonOk");
            Assert.IsType<StartPage>(Screen);
            var settings = Settings;
            Assert.Equal(answers, settings.AnswersCount);
            Assert.Equal(answers, settings.CorrectAnswers);
            Assert.Equal(500 + answers, settings.Score);
        });

        [Fact]
        public Task StepShowsOptionsThenHidesThemAndAsks() => OnMain(async () =>
        {
            Launch();
            Tap("ButtonMemorizeNumber");
            // A new number step waits in Default with the start icon and shows nine distinct
            // numbers with their labels before any of them is hidden.
            Assert.Equal(StepState.Default, Step.State);
            Assert.Equal("app_icon_start.png", Step.NavigationImageSource);
            Assert.Equal("Step 1 of 10", Step.StepDescription);
            Assert.Equal(9, Step.Options.Select(o => o.OptionText).Distinct().Count());
            Assert.All(Step.Options, o => Assert.True(o.ShowLabel));

            await TapNavigation();

            // Starting hides every option and switches the icon to pause; CorrectOption is the
            // option being asked for.
            Assert.Equal(StepState.InProgress, Step.State);
            Assert.Equal("app_icon_pause.png", Step.NavigationImageSource);
            Assert.All(Step.Options, o => Assert.Equal(WordState.Hide, o.State));
            Assert.Contains(Step.CorrectOption, Step.Options);
        });

        [Fact]
        public Task WrongTapCostsAPointAndShowsTheAskedPlace() => OnMain(async () =>
        {
            Launch();
            Tap("ButtonMemorizePicture");
            await TapNavigation();
            var asked = Step.CorrectOption;
            var other = Step.Options.First(o => o != asked);

            // A wrong tap marks the asked option Incorrect in red, leaves the tapped one hidden,
            // costs one point and saves it at once.
            TapOption(other);

            Assert.Equal(WordState.Incorrect, asked.State);
            Assert.Equal(Color.Red, asked.BackColor);
            Assert.Equal(WordState.Hide, other.State);
            Assert.Equal(-1, Step.Score);
            // One answer of nine in this step, compared to three decimal places.
            Assert.Equal(1.0 / 9, Step.Progress, 3);
            // A wrong tap still moves on to a new question.
            Assert.NotEqual(asked, Step.CorrectOption);
            var settings = Settings;
            Assert.Equal(-1, settings.Score);
            Assert.Equal(1, settings.IncorrectAnswers);
            Assert.Equal(0, settings.CorrectAnswers);
        });

        [Fact]
        public Task PauseStopsTheTimeAndLeavingThePagePauses() => OnMain(async () =>
        {
            Launch();
            Tap("ButtonMemorizeNumber");
            await TapNavigation();
            // Waits until the clock has ticked once, then pauses it and checks that 1.3 s, longer
            // than one tick, adds no time.
            await Until(() => Step.Time == "00:01");

            await TapNavigation();
            var time = Step.Time;
            Assert.Equal(StepState.Paused, Step.State);
            Assert.Equal("app_icon_start.png", Step.NavigationImageSource);
            await Task.Delay(1300);
            Assert.Equal(time, Step.Time);

            await TapNavigation();
            // The view model is kept in a local first, because after ChooseMenu the Step property
            // would read the new page.
            var step = Step;
            Assert.Equal(StepState.InProgress, step.State);
            ChooseMenu("StartPage");
            Assert.Equal(StepState.Paused, step.State);
        });

        [Fact]
        public Task PairMismatchCostsAPointAndTheStepEndsWhenNoPairIsLeft() => OnMain(async () =>
        {
            Launch();
            SetScore(100);
            Tap("ButtonFindPairs");
            // Nine options: four words appear twice and one appears once. The single word has no
            // partner, so the step ends once no pair is left.
            Assert.Equal(4, Step.Options.GroupBy(o => o.Word).Count(g => g.Count() == 2));
            Assert.Equal(1, Step.Options.GroupBy(o => o.Word).Count(g => g.Count() == 1));
            await TapNavigation();
            // The pairs game asks for nothing, and AnswerAll relies on this to switch to tapping
            // pairs.
            Assert.Null(Step.CorrectOption);

            var first = Step.Options[0];
            var other = Step.Options.First(o => o.Word != first.Word);
            // The first tap only marks the option Pair. A second tap on a different word marks
            // both Incorrect and costs one point.
            TapOption(first);
            Assert.Equal(WordState.Pair, first.State);
            TapOption(other);

            Assert.Equal(WordState.Incorrect, first.State);
            Assert.Equal(WordState.Incorrect, other.State);
            Assert.Equal(-1, Step.Score);
            Assert.Equal(1, Settings.IncorrectAnswers);
            AnswerAll();
            Assert.Equal(StepState.Finished, Step.State);
            Assert.Equal("app_icon_next.png", Step.NavigationImageSource);
        });

        [Fact]
        public Task ShapesAreDrawnInDarkOrange() => OnMain(async () =>
        {
            Launch();
            Tap("ButtonMemorizeShape");
            // Twelve distinct shapes, each drawn on a 40 by 40 bitmap with at least one DarkOrange
            // pixel and a transparent top-left corner.
            Assert.Equal(12, Step.Options.Select(o => o.OptionText).Distinct().Count());
            var orange = Color.DarkOrange.ToSKColor();
            foreach (var option in Step.Options)
            {
                var bitmap = ((SKBitmapImageSource)option.OptionImageSource).Bitmap;
                Assert.Equal(40, bitmap.Width);
                Assert.Equal(40, bitmap.Height);
                Assert.Contains(orange, bitmap.Pixels);
                Assert.Equal(0, bitmap.GetPixel(0, 0).Alpha);
            }
            await TapNavigation();
            Assert.Equal(StepState.InProgress, Step.State);
        });

        [Fact]
        public Task CategoryOpensOnceTheScoreReachesIt() => OnMain(() =>
        {
            Launch();
            SetScore(-10);
            // At score -10 the engine offers 12 words without "apple"; at 50 it offers 21 with it,
            // so the extra words only come once the saved score is high enough.
            var words = new GuessOptionGameEngine(OptionGameType.Word, 30).InitGame().Options.Select(o => o.OptionText).ToList();
            Assert.Equal(12, words.Count);
            Assert.DoesNotContain("apple", words);

            SetScore(50);
            words = new GuessOptionGameEngine(OptionGameType.Word, 30).InitGame().Options.Select(o => o.OptionText).ToList();
            Assert.Equal(21, words.Count);
            Assert.Contains("apple", words);
        });

        private async Task TapNavigation()
        {
            // The pages ignore a second navigation tap within 600 ms.
            await Task.Delay(650);
            Tap(All<Image>(Screen).Single(image => image.GestureRecognizers.Count > 0));
        }

        private void TapOption(OptionViewModel option)
        {
            // Frames are named by option index, so the third option is tapped through "Frame2".
            Tap(Find<Frame>("Frame" + Step.Options.IndexOf(option)));
        }

        private void AnswerAll()
        {
            // The view model is read once, so the loop keeps working on this step even if the page
            // changes.
            var step = Step;
            while (step.State == StepState.InProgress)
            {
                if (step.CorrectOption != null)
                {
                    TapOption(step.CorrectOption);
                    continue;
                }
                // Only hidden options count, so pairs already found are not tapped again; if no
                // hidden pair is left while the step is still in progress, First throws.
                var pair = step.Options.Where(o => o.State == WordState.Hide).GroupBy(o => o.Word).First(g => g.Count() == 2);
                TapOption(pair.First());
                TapOption(pair.Last());
            }
        }
    }
}
