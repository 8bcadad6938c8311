namespace DorviLix.PCL.Audio
{
    /// <summary>
    /// The RIFF header that opens a WAV file.
    /// </summary>
    public class WaveHeader
    {
        public string sGroupID = "RIFF";

        /// <summary>
        /// Bytes after this field to the end of the file; the writer fills it in last.
        /// </summary>
        public uint dwFileLength = 0;

        public string sRiffType = "WAVE";
    }
}
