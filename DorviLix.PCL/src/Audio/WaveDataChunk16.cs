using System.Collections.Generic;

namespace DorviLix.PCL.Audio
{
    /// <summary>
    /// Signed 16-bit samples, silence at 0.
    /// </summary>
    public class WaveDataChunk16 : WaveDataChunkBase
    {
        public List<short> dataList = new List<short>();
    }
}
