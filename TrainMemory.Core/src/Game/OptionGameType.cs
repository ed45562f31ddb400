namespace TrainMemory.Core.Game
{
    /// <summary>
    /// The kinds of game on the start page.
    /// </summary>
    public enum OptionGameType
    {
        Picture,
        Shape,
        PartShape,
        Color,
        Word,
        Number,
        Pair,
        Decimal,
        Mix
    }
}
