using System;

namespace DorviLix.PCL.ContentLoading
{
    /// <summary>
    /// Gives the time allowed for each answer of a timed game, shrinking as the game goes on.
    /// </summary>
    public class DurationFactory
    {
        private readonly int steps;

        private int calls;

        /// <summary>
        /// steps is how many answers it takes for the time to shrink to half of InitialDuration.
        /// </summary>
        public DurationFactory(int steps)
        {
            this.steps = steps;
        }

        /// <summary>
        /// Time allowed for the first answer, in seconds.
        /// </summary>
        public double InitialDuration { get; set; }

        /// <summary>
        /// The first call gives InitialDuration; each later call gives InitialDuration / (2 x
        /// steps) less, never less than half of InitialDuration.
        /// </summary>
        public double NextDuration()
        {
            double duration = InitialDuration - calls * InitialDuration / (2.0 * steps);
            calls++;

            return Math.Max(duration, InitialDuration / 2);
        }
    }
}
