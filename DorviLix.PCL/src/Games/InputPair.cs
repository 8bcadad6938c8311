namespace DorviLix.PCL.Games
{
    /// <summary>
    /// One input of the player's, or the expected one, and whether it is right.
    /// </summary>
    public class InputPair
    {
        public InputPair(string input, bool isCorrect)
        {
            Input = input;
            IsCorrect = isCorrect;
        }

        public string Input { get; private set; }

        public bool IsCorrect { get; private set; }
    }
}
