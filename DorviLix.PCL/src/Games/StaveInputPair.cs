using DorviLix.PCL.Notes;

namespace DorviLix.PCL.Games
{
    /// <summary>
    /// A note on the stave or the player's answer to it, and whether it is right.
    /// </summary>
    public class StaveInputPair
    {
        public StaveInputPair(Note note, bool isCorrect)
        {
            Note = note;
            IsCorrect = isCorrect;
        }

        public Note Note { get; private set; }

        public bool IsCorrect { get; private set; }
    }
}
