namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// The standard musical clefs.
    /// </summary>
    public enum Clefs
    {
        /// <summary>
        /// Other terms include Clef G.
        /// </summary>
        Treble,
        /// <summary>
        /// Other terms include Clef F.
        /// </summary>
        Bass,
        /// <summary>
        /// Other terms include Clef C. 
        /// </summary>
        Alto,
        /// <summary>
        /// Other terms include Clef C.
        /// </summary>
        Tenor
    }
}
