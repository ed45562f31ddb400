/*
 * Exposes the single stored UserSettings row as bindable properties. The constructor loads the
 * first row from the repository, and every property reads or writes that row object. Nothing is
 * stored until Save is called, so callers change values and then call Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrainMemory.Core.Models;
using TrainMemory.Core.Services.Repositories;
using Xamarin.Forms;

namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// The player's settings over the one stored UserSettings row; changes are kept by Save.
    /// </summary>
    public class UserSettingsViewModel : NotifiedModel
    {
        private readonly IRepository<UserSettings> _repository = DependencyService.Get<IRepository<UserSettings>>();
        private readonly UserSettings _settings;

        public UserSettingsViewModel()
        {
            // First throws when the repository has no row, so a settings row must exist before any
            // instance is made.
            _settings = _repository.GetAllItems().First();
        }

        /// <summary>
        /// The codes that have a localization file.
        /// </summary>
        public IList<string> SupportedLangsIDs { get; } = new List<string> { "EN", "RU" };

        public Language Lang
        {
            // Each get builds a new Language from the stored string, and each set stores its Full
            // form.
            get => new Language(_settings.Lang);
            set => _settings.Lang = value.Full;
        }

        public int Score
        {
            get => _settings.Score;
            set => _settings.Score = value;
        }

        public int AnswersCount
        {
            get => _settings.AnswersCount;
            set => _settings.AnswersCount = value;
        }

        public int CorrectAnswers
        {
            get => _settings.CorrectAnswers;
            set => _settings.CorrectAnswers = value;
        }

        public int IncorrectAnswers
        {
            get => _settings.IncorrectAnswers;
            set => _settings.IncorrectAnswers = value;
        }

        /// <summary>
        /// Seconds played in all games.
        /// </summary>
        public int OverallTime
        {
            get => _settings.OverallTime;
            set => _settings.OverallTime = value;
        }

        public bool IsRated
        {
            get => _settings.IsRated;
            set => _settings.IsRated = value;
        }

        /// <summary>
        /// Percent of correct answers; 0 with no answers.
        /// </summary>
        public int Accuracy => AnswersCount == 0 ? 0 : CorrectAnswers * 100 / AnswersCount;

        /// <summary>
        /// For example, 3725 seconds shows as "01:02:05".
        /// </summary>
        public string OverallTimeFormatted => TimeSpan.FromSeconds(OverallTime).ToString(@"hh\:mm\:ss");

        public void Save()
        {
            // Writes the changed row through the repository.
            _repository.Save(_settings);
        }
    }
}
