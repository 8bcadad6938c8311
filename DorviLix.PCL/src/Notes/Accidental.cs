using System;

namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// Representation of an accidental.
    /// </summary>
    public enum Accidental
    {
        /// <summary>
        /// Represents no accidental.
        /// </summary>
        None,
        /// <summary>
        /// Represents sharps.
        /// </summary>
        Sharp,
        /// <summary>
        /// Represents flats.
        /// </summary>
        Flat,
        /// <summary>
        /// Represents naturals. Deprecated.
        /// </summary>
        [Obsolete("Use Accidental.None instead.")] Natural
    }
}
