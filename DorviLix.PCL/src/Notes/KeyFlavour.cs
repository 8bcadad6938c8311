namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// Classification of major or minor scales for Stave games.
    /// </summary>
    public enum KeyFlavour
    {
        /// <summary>
        /// Major keys. Can be useful in isolation.
        /// </summary>
        Major,
        /// <summary>
        /// Minor keys. Can be useful in isolation.
        /// </summary>
        Minor
    }
}
