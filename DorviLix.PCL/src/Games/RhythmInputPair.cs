namespace DorviLix.PCL.Games
{
    /// <summary>
    /// A notated phrase, the right one or the player's choice, and whether it is right.
    /// </summary>
    public class RhythmInputPair
    {
        public RhythmInputPair(string phrase, bool isCorrect)
        {
            Phrase = phrase;
            IsCorrect = isCorrect;
        }

        public string Phrase { get; private set; }

        public bool IsCorrect { get; private set; }
    }
}
