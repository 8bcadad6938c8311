namespace DorviLix.PCL.Audio
{
    /// <summary>
    /// The "fmt " chunk of a WAV file: mono PCM at 44100 Hz.
    /// </summary>
    public class WaveFormatChunk
    {
        public string sChunkID = "fmt ";
        public uint dwChunkSize = 16;
        public ushort wFormatTag = 1;
        public ushort wChannels = 1;
        public uint dwSamplesPerSec = SignalGenerator.SampleRate;
        public uint dwAvgBytesPerSec;
        public ushort wBlockAlign;
        public ushort wBitsPerSample;

        /// <summary>
        /// bits is the sample size; the block and byte rate follow from it.
        /// </summary>
        public WaveFormatChunk(int bits)
        {
            wBitsPerSample = (ushort)bits;
            wBlockAlign = (ushort)(wChannels * (bits / 8));
            dwAvgBytesPerSec = dwSamplesPerSec * wBlockAlign;
        }
    }
}
