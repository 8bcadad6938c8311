namespace DorviLix.PCL.Core
{
    /// <summary>
    /// Keeps the running score of one game.
    /// </summary>
    public class ScoreManager
    {
        /// <summary>
        /// The highest multiplier a run of scoring answers can reach.
        /// </summary>
        private const int MaxMultiplier = 4;

        private int multiplier = 1;

        /// <summary>
        /// The running score.
        /// </summary>
        public int Score { get; private set; }

        /// <summary>
        /// In challenge mode points are multiplied by the current multiplier, which each scoring
        /// answer in a row then raises by one, up to 4; an answer worth 0 points sets it back to 1.
        /// In practice mode points are added as they are.
        /// </summary>
        public void AddPoints(int points, bool isChallengeMode)
        {
            if (!isChallengeMode)
            {
                Score += points;
                return;
            }

            if (points == 0)
            {
                multiplier = 1;
                return;
            }

            Score += points * multiplier;

            if (multiplier < MaxMultiplier)
            {
                multiplier++;
            }
        }
    }
}
