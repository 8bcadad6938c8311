namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// Represents a lives event.
    /// </summary>
    public class LivesEvent : StaveEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LivesEvent"/> class.
        /// </summary>
        public LivesEvent()
        {
            // Tags every new LivesEvent as StaveEventType.Lives; LivesChange stays zero until it
            // is set.
            Type = StaveEventType.Lives;
        }

        /// <summary>
        /// Gets or sets the lives change of this event.
        /// </summary>
        public int LivesChange { get; set; }
    }
}
