namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// Event types within a Stave event.
    /// </summary>
    public enum StaveEventType
    {
        /// <summary>
        /// Change the current score type.
        /// </summary>
        Score,
        /// <summary>
        /// Change the current number of available lives the player has.
        /// </summary>
        Lives,
        /// <summary>
        /// Change the current note.
        /// </summary>
        Note,
        /// <summary>
        /// Toggle the current clef.
        /// </summary>
        Clef,
        /// <summary>
        /// Toggle the current key.
        /// </summary>
        Key
    }
}
