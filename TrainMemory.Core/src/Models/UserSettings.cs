/*
 * Single SQLite-mapped row of user state: the chosen language string plus score, answer counts,
 * total time and a rated flag.
 */
using SQLite;

namespace TrainMemory.Core.Models
{
    public class UserSettings
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Lang { get; set; }
        public int Score { get; set; }
        public int AnswersCount { get; set; }
        public int CorrectAnswers { get; set; }
        public int IncorrectAnswers { get; set; }
        public int OverallTime { get; set; }
        public bool IsRated { get; set; }
    }
}
