using System.Collections.Generic;

namespace DorviLix.PCL.Audio
{
    /// <summary>
    /// Unsigned 8-bit samples, silence at 128.
    /// </summary>
    public class WaveDataChunk8 : WaveDataChunkBase
    {
        public List<byte> dataList = new List<byte>();
    }
}
