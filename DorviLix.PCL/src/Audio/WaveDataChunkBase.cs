namespace DorviLix.PCL.Audio
{
    /// <summary>
    /// The "data" chunk of a WAV file; its samples are in the 8 or 16 bit subclass.
    /// </summary>
    public abstract class WaveDataChunkBase
    {
        public string sChunkID = "data";

        /// <summary>
        /// Length of the samples in bytes.
        /// </summary>
        public uint dwChunkSize = 0;
    }
}
