namespace DorviLix.PCL.Games
{
    /// <summary>
    /// Clarifying aliases for available sound effects.
    /// </summary>
    public enum EnsembleSoundEffect
    {
        /// <summary>
        /// A SEN translates as 'Sounds Effect Number'.
        /// </summary>
        CountdownHigh, // SEN01
        /// <summary>
        /// A SEN translates as 'Sounds Effect Number'.
        /// </summary>
        CountdownLow, // SEN02
        /// <summary>
        /// A SEN translates as 'Sounds Effect Number'.
        /// </summary>
        Correct, // SEN03
        /// <summary>
        /// A SEN translates as 'Sounds Effect Number'.
        /// </summary>
        Incorrect, // SEN04
        /// <summary>
        /// A SEN translates as 'Sounds Effect Number'.
        /// </summary>
        GameOver //SEN05
    }

}
