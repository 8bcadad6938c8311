namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// Represents a score event.
    /// </summary>
    public class ScoreEvent : StaveEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScoreEvent"/> class.
        /// </summary>
        public ScoreEvent()
        {
            // Tags every new ScoreEvent as StaveEventType.Score; ScoreChange and ScoreMultiplier
            // start at zero until set, since no defaults are assigned.
            Type = StaveEventType.Score;
        }

        /// <summary>
        /// Gets or sets the score change offered by this event.
        /// </summary>
        public int ScoreChange { get; set; }

        /// <summary>
        /// Gets or sets the score multiplier change offered by this event.
        /// </summary>
        public double ScoreMultiplier { get; set; }
    }
}
