/*
 * Runs one memory game of _stepsCount steps over a single GuessStepViewModel that the game page
 * binds and that the engine changes in place. InitGame builds the first step. Start hides the
 * tiles, asks the first one (except in Pair games) and starts a one-second timer. HandleStep
 * judges each tap and asks the next tile until none are left, and then FinishStep stops the timer.
 * GoToNextStep then builds a fresh step, or after the last step marks the game completed. Every
 * answer and every finished step is written straight to the stored user settings, and timers are
 * stopped by bumping _timerGeneration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services;
using TrainMemory.Core.Services.Repositories;
using TrainMemory.Core.ViewModels;
using Xamarin.Forms;

namespace TrainMemory.Core.Game
{
    /// <summary>
    /// Plays a game of stepsCount steps: each step shows its options to memorize, hides them and
    /// asks for them one by one (in Pair games the player finds the pairs instead).
    /// </summary>
    public class GuessOptionGameEngine
    {
        private const string StartIcon = "app_icon_start.png";
        private const string PauseIcon = "app_icon_pause.png";
        private const string NextIcon = "app_icon_next.png";

        /// <summary>
        /// The palette has 12 colours, so a Color game with more than 12 options still gets only 12
        /// tiles.
        /// </summary>
        private static readonly Color[] _colors =
        {
            Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Cyan, Color.Blue,
            Color.Purple, Color.Pink, Color.Brown, Color.Black, Color.White, Color.Gray
        };

        protected readonly int _optionCount;
        /// <summary>
        /// Indexes into the current step's Options that have not been asked yet. The list stays
        /// empty in Pair games.
        /// </summary>
        protected readonly List<int> _optionIndexes = new List<int>();

        private readonly OptionGameType _type;
        private readonly int _stepsCount;
        private readonly Random _random = new Random();
        private GuessStepViewModel _step;
        /// <summary>
        /// The first tile tapped in a Pair game, waiting for its match. It is null when no tile is
        /// held.
        /// </summary>
        private OptionViewModel _pairOption;
        private int _stepNumber;
        /// <summary>
        /// The game score across all steps. It goes down by one on each wrong answer and can become
        /// negative.
        /// </summary>
        private int _score;
        private int _seconds;
        /// <summary>
        /// Device.StartTimer cannot be cancelled from outside. Each timer keeps the generation it
        /// started with and stops at its next tick once this counter has moved on. For example,
        /// Start takes generation 1 and Pause raises it to 2, so timer 1 returns false on its next
        /// tick.
        /// </summary>
        private int _timerGeneration;
        private bool _isCompleted;

        public GuessOptionGameEngine(OptionGameType type, int optionCount = 9, int stepsCount = 10)
        {
            _type = type;
            _optionCount = optionCount;
            _stepsCount = stepsCount;
        }

        public GuessStepViewModel InitGame()
        {
            _stepNumber = 1;
            return NewStep();
        }

        public void Start()
        {
            // Only a fresh (Default) or Paused step starts, so a second call while InProgress or
            // Finished does not start a second timer.
            if (_step.State != StepState.Default && _step.State != StepState.Paused)
                return;
            if (_step.State == StepState.Default)
            {
                // Every tile is hidden so the player must answer from memory. A Pair game waits
                // for taps instead of asking a tile.
                foreach (var option in _step.Options)
                    option.State = WordState.Hide;
                if (_type != OptionGameType.Pair)
                    AskNextOption();
            }
            _step.State = StepState.InProgress;
            _step.NavigationImageSource = PauseIcon;

            // The callback returns true to keep ticking. _seconds is shown as minutes and seconds,
            // so 75 shows as "01:15".
            var generation = ++_timerGeneration;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (generation != _timerGeneration)
                    return false;
                _seconds++;
                _step.Time = TimeSpan.FromSeconds(_seconds).ToString(@"mm\:ss");
                return true;
            });
        }

        public void Pause()
        {
            if (_step.State != StepState.InProgress)
                return;
            // The timer stops but _seconds is kept, so the next Start goes on counting from there.
            _timerGeneration++;
            _step.State = StepState.Paused;
            _step.NavigationImageSource = StartIcon;
        }

        public void HandleStep(OptionViewModel option)
        {
            if (_type == OptionGameType.Pair)
            {
                HandlePair(option);
                return;
            }
            var isCorrect = option == _step.CorrectOption;
            // The asked tile, not the tapped one, turns green or red, so the player sees which
            // tile was wanted.
            _step.CorrectOption.State = isCorrect ? WordState.Correct : WordState.Incorrect;
            SaveAnswer(isCorrect);
            AskNextOption();
        }

        public GuessStepViewModel GoToNextStep()
        {
            // After the last step, for example the 10th of 10, no new step is built. The same step
            // comes back and IsGameCompleted turns true.
            if (_stepNumber >= _stepsCount)
            {
                _isCompleted = true;
                return _step;
            }
            _stepNumber++;
            return NewStep();
        }

        public bool IsGameCompleted()
        {
            return _isCompleted;
        }

        public void DisposeGame()
        {
            // Stops any running timer by making its generation stale.
            _timerGeneration++;
        }

        /// <summary>
        /// Subclasses may build their own step. The protected _optionCount and _optionIndexes are
        /// there for them, and AskNextOption asks only the indexes left in _optionIndexes.
        /// </summary>
        protected virtual GuessStepViewModel CreateStep()
        {
            var options = CreateOptions();
            _optionIndexes.Clear();
            if (_type != OptionGameType.Pair)
                _optionIndexes.AddRange(Enumerable.Range(0, options.Count));
            return new GuessStepViewModel
            {
                Options = options,
                StepDescription = GetStepDescription()
            };
        }

        protected string GetStepDescription()
        {
            var text = DependencyService.Get<ILocalizer>().GetString("GuessOptionGameEngine.StepDescription");
            // The localized format string gets the current step number as argument 0 and the step
            // count as argument 1.
            return string.Format(text, _stepNumber, _stepsCount);
        }

        private GuessStepViewModel NewStep()
        {
            // Seconds start again for each step, so FinishStep adds only this step's time to
            // OverallTime.
            _seconds = 0;
            _pairOption = null;
            _step = CreateStep();
            _step.Score = _score;
            _step.NavigationImageSource = StartIcon;
            return _step;
        }

        private void AskNextOption()
        {
            // Progress is updated before the pick, so it counts the answers given so far.
            UpdateProgress();
            if (_optionIndexes.Count == 0)
            {
                FinishStep();
                return;
            }
            var index = _optionIndexes[_random.Next(_optionIndexes.Count)];
            // Remove deletes by value, which works here because each index occurs once. Each tile
            // is therefore asked exactly once per step.
            _optionIndexes.Remove(index);
            _step.CorrectOption = _step.Options[index];
        }

        private void HandlePair(OptionViewModel option)
        {
            // Taps on tiles already shown are ignored. This includes the held tile itself, whose
            // state is Pair.
            if (option.State != WordState.Hide)
                return;
            if (_pairOption == null)
            {
                option.State = WordState.Pair;
                _pairOption = option;
                return;
            }
            // The two tiles of a pair share the same Word object (see CreateOptions).
            var isCorrect = option.Word == _pairOption.Word;
            // Both tiles get the result. A wrong pair stays Incorrect and is out of play; it is
            // not hidden again.
            option.State = _pairOption.State = isCorrect ? WordState.Correct : WordState.Incorrect;
            _pairOption = null;
            SaveAnswer(isCorrect);
            UpdateProgress();
            // The step ends when no two hidden tiles share a word. With 9 tiles the one unpaired
            // tile is never matched.
            var hasPair = _step.Options.Where(o => o.State == WordState.Hide)
                .GroupBy(o => o.Word).Any(g => g.Count() > 1);
            if (!hasPair)
                FinishStep();
        }

        private void UpdateProgress()
        {
            var answered = _step.Options.Count(o => o.State == WordState.Correct || o.State == WordState.Incorrect);
            // This is the fraction of tiles answered. For example, 3 of 9 gives 0.333. In Pair
            // games each judged pair counts as two tiles.
            _step.Progress = (double)answered / _step.Options.Count;
        }

        private void SaveAnswer(bool isCorrect)
        {
            var points = isCorrect ? 1 : -1;
            _score += points;
            _step.Score = _score;

            // The stored settings are loaded again and saved after every single answer, so the
            // totals are kept even if the game is left midway.
            var userSettings = new UserSettingsViewModel();
            userSettings.Score += points;
            userSettings.AnswersCount++;
            if (isCorrect)
                userSettings.CorrectAnswers++;
            else
                userSettings.IncorrectAnswers++;
            userSettings.Save();
        }

        private void FinishStep()
        {
            _timerGeneration++;
            _step.State = StepState.Finished;
            _step.NavigationImageSource = NextIcon;

            var userSettings = new UserSettingsViewModel();
            // Adds the seconds of this step to the player's total playing time.
            userSettings.OverallTime += _seconds;
            userSettings.Save();
        }

        private List<OptionViewModel> CreateOptions()
        {
            switch (_type)
            {
                case OptionGameType.Number:
                    return ToOptions(CreateNumbers(_optionCount, false));
                case OptionGameType.Decimal:
                    return ToOptions(CreateNumbers(_optionCount, true));
                case OptionGameType.Color:
                    return Shuffle(_colors).Take(_optionCount)
                        .Select(color => new OptionViewModel { OptionColor = color }).ToList();
                case OptionGameType.Pair:
                    // With 9 options, 5 pictures are fetched, and the first 4 plus all 5 make 9
                    // tiles: 4 pairs and one single. With 10 options, 5 pictures make 5 pairs.
                    // Fewer pictures available means fewer tiles.
                    var pictures = GetWords(_optionCount / 2 + _optionCount % 2, true);
                    var pairs = pictures.Take(_optionCount / 2).Concat(pictures).ToList();
                    return Shuffle(ToOptions(pairs)).ToList();
                case OptionGameType.Mix:
                    // With 9 options: 3 words, 3 whole numbers and 3 decimals. With 10: 4 words, 3
                    // whole numbers and 3 decimals.
                    var third = _optionCount / 3;
                    var words = GetWords(_optionCount - 2 * third, false)
                        .Concat(CreateNumbers(third, false))
                        .Concat(CreateNumbers(third, true));
                    return Shuffle(ToOptions(words)).ToList();
                case OptionGameType.Picture:
                case OptionGameType.PartShape:
                    // Picture and PartShape games keep only words whose image resource exists.
                    // Other types fall to the default and take words without that check.
                    return ToOptions(GetWords(_optionCount, true));
                default:
                    return ToOptions(GetWords(_optionCount, false));
            }
        }

        /// <summary>
        /// Random words of the active categories that the player's score has opened; a negative
        /// score counts as zero.
        /// </summary>
        private IList<Word> GetWords(int count, bool withPicture)
        {
            var userSettings = new UserSettingsViewModel();
            // A category opens once its Score threshold is no higher than the player's score.
            var score = Math.Max(userSettings.Score, 0);
            var categoryIds = DependencyService.Get<IRepository<Category>>().GetAllItems()
                .Where(c => c.IsActive && c.Score <= score)
                .Select(c => c.CategoryId)
                .ToList();
            var localizer = DependencyService.Get<ILocalizer>();
            var fileSystem = DependencyService.Get<IFileSystem>();
            var words = DependencyService.Get<IRepository<Word>>().GetAllItems()
                .Where(w => categoryIds.Contains(w.CategoryId))
                .Select(w => localizer.Localize(w, userSettings.Lang))
                .Where(w => !withPicture || fileSystem.IsResourceExist(w.ImageUrl));
            // If too few words qualify, fewer than count come back.
            return Shuffle(words).Take(count).ToList();
        }

        private IEnumerable<Word> CreateNumbers(int count, bool withDecimals)
        {
            // The set keeps the texts distinct. Whole numbers run 1 to 999; decimals run 1.00 to
            // 99.99, because 100 to 9999 is divided by 100. Formatting uses the current culture,
            // so the decimal separator may be a comma.
            var texts = new HashSet<string>();
            while (texts.Count < count)
            {
                texts.Add(withDecimals
                    ? (_random.Next(100, 10000) / 100.0).ToString("0.00")
                    : _random.Next(1, 1000).ToString());
            }
            return texts.Select(text => new Word { OriginalText = text });
        }

        private static List<OptionViewModel> ToOptions(IEnumerable<Word> words)
        {
            return words.Select(word => new OptionViewModel { Word = word }).ToList();
        }

        private IEnumerable<T> Shuffle<T>(IEnumerable<T> items)
        {
            // Sorts by a random key and materializes the result, so the order is fixed once made.
            return items.OrderBy(item => _random.Next()).ToList();
        }
    }
}
