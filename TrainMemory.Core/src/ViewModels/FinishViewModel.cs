namespace TrainMemory.Core.ViewModels
{
    /// <summary>
    /// The finished game's score and the player's overall score.
    /// </summary>
    public class FinishViewModel : NotifiedModel
    {
        public int GameScore { get; set; }
        public int OverallScore { get; set; }
    }
}
