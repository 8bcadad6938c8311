using System.Collections.Generic;
using DorviLix.PCL.Core;
using DorviLix.PCL.Notes;

namespace DorviLix.PCL.Data
{
    /// <summary>
    /// Options of one Stave Shooter game, chosen on the menu.
    /// </summary>
    public class StaveShooterSettings
    {
        /// <summary>
        /// Clefs the notes are drawn in; empty until the menu adds the toggled ones.
        /// </summary>
        public List<Clefs> Clefs { get; set; } = new List<Clefs>();

        public DifficultyLevel Difficulty { get; set; }

        public bool IsChallengeMode { get; set; }

        /// <summary>
        /// Lives at the start of a challenge game.
        /// </summary>
        public int Lives { get; set; }
    }
}
