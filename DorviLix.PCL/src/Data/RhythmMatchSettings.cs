using DorviLix.PCL.Core;

namespace DorviLix.PCL.Data
{
    /// <summary>
    /// Options of one Rhythm Match game, chosen on the menu.
    /// </summary>
    public class RhythmMatchSettings
    {
        /// <summary>
        /// Bars in each rhythm.
        /// </summary>
        public int Bars { get; set; }

        /// <summary>
        /// Lives at the start of a challenge game.
        /// </summary>
        public int Lives { get; set; }

        public bool IsChallengeMode { get; set; }

        public DifficultyLevel Difficulty { get; set; }
    }
}
