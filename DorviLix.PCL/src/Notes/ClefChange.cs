namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// A change of clef event.
    /// </summary>
    public class ClefChange : StaveEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClefChange"/> class.
        /// </summary>
        public ClefChange()
        {
            // Tags every new ClefChange as StaveEventType.Clef, so the stored kind matches the
            // class.
            Type = StaveEventType.Clef;
        }

        /// <summary>
        /// Gets or sets the new clef of this event.
        /// </summary>
        public Clef NewClef { get; set; }
    }
}
