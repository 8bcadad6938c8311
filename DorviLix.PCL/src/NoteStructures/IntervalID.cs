namespace DorviLix.PCL.NoteStructures
{
    /// <summary>
    /// Standard musical intervals, named for convenience.
    /// </summary>
    public enum IntervalID
    {
        /// <summary>
        /// Same note.
        /// </summary>
        Unison,
        /// <summary>
        /// One semitone.
        /// </summary>
        Minor2nd,
        /// <summary>
        /// Two semitones.
        /// </summary>
        Major2nd,
        /// <summary>
        /// Three semitones.
        /// </summary>
        Minor3rd,
        /// <summary>
        /// Four semitones.
        /// </summary>
        Major3rd,
        /// <summary>
        /// Five semitones.
        /// </summary>
        Perfect4th,
        /// <summary>
        /// Six semitones.
        /// </summary>
        Tritone,
        /// <summary>
        /// Seven semitones.
        /// </summary>
        Perfect5th,
        /// <summary>
        /// Eight semitones.
        /// </summary>
        Minor6th,
        /// <summary>
        /// Nine semitones.
        /// </summary>
        Major6th,
        /// <summary>
        /// Ten semitones.
        /// </summary>
        Minor7th,
        /// <summary>
        /// Eleven semitones.
        /// </summary>
        Major7th,
        /// <summary>
        /// Twelve semitones.
        /// </summary>
        Octave
    }
}
