/*
 * Renders a rhythm event as PCM samples for a WAV header, format chunk and data chunk. The
 * constructor fixes the bit depth. Create then lays down a count-in of one G5 click and Top − 1 C5
 * clicks, then every bar's notes as enveloped sine tones and its rests as silence. It also fills
 * the data chunk's list and byte size, so it must run before the chunks are written.
 */
using DorviLix.PCL.Notes;
using DorviLix.PCL.Rhythm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Audio
{
    public class WaveGenerator
    {
        public WaveHeader header;
        public WaveFormatChunk format;
        public WaveDataChunkBase data;
        /// <summary>
        /// Set in the constructor; Create uses it to pick the sample list and the concrete
        /// data-chunk type it casts data to.
        /// </summary>
        private bool is8Bit = true;

        public WaveGenerator(int bits = 8)
        {
            header = new WaveHeader();
            format = new WaveFormatChunk(bits);
            // Any bit depth other than 8 gets the 16-bit data chunk, although the format chunk is
            // built from the value as given.
            if(bits == 8)
            {
                is8Bit = true;
                data = new WaveDataChunk8();
            }
            else
            {
                is8Bit = false;
                data = new WaveDataChunk16();
            }
        }

        public void Create(RhythmEvent evt)
        {
            List<Bar> bars = evt.Bars;
            int tempo = evt.Tempo;
            TimeSignature ts = evt.TimeSig;

            // Rough beat count, used only for list capacity: the first bar's beat lengths summed,
            // times the bar count plus one for the count-in. For example, 4 beats and 3 bars gives
            // 16. First() throws on an empty bar list.
            double duration = bars.First().Beats.Sum(x => x.Length) * (bars.Count + 1);

            int sampleLength = CalculateSampleLength((int)duration, tempo);

            List<byte> samples8Bit = new List<byte>();
            List<short> samples16Bit = new List<short>();
            if (is8Bit)
            {
                samples8Bit = new List<byte>(sampleLength);
            }
            else
            {
                samples16Bit = new List<short>(sampleLength);
            } 

            int thisDuration;
            // Duration is different for 2/2 and 4/4. For 4/4, each beat is a crochet. For 2/2 each beat is a minim.
            if (ts.Bottom == 4)
            {
                // At 120 bpm this is 22050 samples; the else branch halves it to 11025.
                thisDuration = CalculateSampleLength(1, tempo);
            } else
            {
                thisDuration = CalculateSampleLength(0.5, tempo);
            }

            // Each click is 512 tone samples plus the 128 silent samples the sound method appends,
            // then thisDuration − 512 of silence, so it spans thisDuration + 128. A thisDuration
            // below 512 makes Enumerable.Repeat throw.
            if (is8Bit)
            {
                // Start tone
                samples8Bit.AddRange(CreateSound8(new Note("G5"), 512));
                samples8Bit.AddRange(CreateSilence8(thisDuration - 512));
            } else
            {
                // Start tone
                samples16Bit.AddRange(CreateSound16(new Note("G5"), 512));
                samples16Bit.AddRange(CreateSilence16(thisDuration - 512));
            }
            
            if (is8Bit)
            {
                // Top − 1 lower clicks follow the accented G5, giving Top count-in beats in all.
                for (int i = 0; i < ts.Top - 1; i++)
                {
                    samples8Bit.AddRange(CreateSound8(new Note("C5"), 512));
                    samples8Bit.AddRange(CreateSilence8(thisDuration - 512));
                }

                foreach (Bar thisBar in bars)
                {
                    foreach (RhythmNote rhNote in thisBar.Beats)
                    {
                        // Length in samples for this note; sounded notes come out 128 samples
                        // longer because the sound method appends silence.
                        thisDuration = CalculateSampleLength(rhNote.Length, tempo);
                        if (rhNote.IsRest)
                        {
                            // Rest add silence.
                            samples8Bit.AddRange(CreateSilence8(thisDuration));
                        } 
                        else
                        {
                            samples8Bit.AddRange(CreateSound8(rhNote.PitchNote, thisDuration));
                        }
                    }
                }
                // Byte size is the sample count times bytes per sample, so 1000 samples at 8 bits
                // gives 1000 bytes.
                data.dwChunkSize = (uint)(samples8Bit.Count * (format.wBitsPerSample / 8));
                ((WaveDataChunk8)data).dataList = samples8Bit;
            }
            else
            {
                for (int i = 0; i < ts.Top - 1; i++)
                {
                    samples16Bit.AddRange(CreateSound16(new Note("C5"), 512));
                    samples16Bit.AddRange(CreateSilence16(thisDuration - 512));
                }

                foreach (Bar thisBar in bars)
                {
                    foreach (RhythmNote rhNote in thisBar.Beats)
                    {
                        thisDuration = CalculateSampleLength(rhNote.Length, tempo);
                        if (rhNote.IsRest)
                        {
                            // Rest add silence.
                            samples16Bit.AddRange(CreateSilence16(thisDuration));
                        } 
                        else
                        {
                            samples16Bit.AddRange(CreateSound16(rhNote.PitchNote, thisDuration));
                        }
                    }
                }
                // With a 16-bit format this is twice the count, so 1000 samples gives 2000 bytes.
                data.dwChunkSize = (uint)(samples16Bit.Count * (format.wBitsPerSample / 8));
                ((WaveDataChunk16)data).dataList = samples16Bit;
            }
        }

#region Generating 8 bit PCM
        private int CalculateSampleLength(double noteLength, int tempo)
        {
            // Samples per beat (60/tempo seconds at 44100 Hz) are truncated before scaling by the
            // note length. At tempo 100 that is 26460, so a 0.5 note gives 13230.
            return (int)(((int)(SignalGenerator.SampleRate * (60.0 / tempo))) * noteLength);
        }

        private List<byte> CreateSilence8(int length)
        {
            // 128 is the zero level of unsigned 8-bit PCM.
            return Enumerable.Repeat((byte)128, length).ToList();
        }

        private List<byte> CreateSound8(Note tone, int length)
        {
            List<byte> samples = new List<byte>(length);
            double Hz = SignalGenerator.CalculateHertzFrequency(tone);
            // Phase step in radians per sample; time counts samples across both loops so the sine
            // stays continuous.
            double tSin = (Math.PI * 2) * Hz / SignalGenerator.SampleRate;
            int time = 0;

            byte dataVal = 0;
            byte mid = 127;
            // Fade-in: amplitude rises from 0 to 126 over the first 127 samples, whatever length
            // is asked for.
            for (byte i = 0; i < 127; i++)
            {
                dataVal = i;
                samples.Add(Convert.ToByte(mid + dataVal * Math.Sin(tSin * time)));
                time++;
            }

            // Fade-out over the rest: amplitude falls linearly from 127 toward 0, and mid 127 plus
            // at most 127 keeps values within 0–254. Lengths under 127 skip this loop.
            double remaining = length - 127;
            for (double i = 0; i < remaining; i++)
            {
                samples.Add(Convert.ToByte(mid + dataVal * Math.Sin(tSin * time)));
                dataVal = (byte)(mid * (1 - (i / remaining)));
                time++;
            }
            // Trailing silence makes the result max(length, 127) + 128 samples long.
            samples.AddRange(CreateSilence8(128));

            return samples;
        }
#endregion
#region Generating 16 Bit PCM
        private List<short> CreateSilence16(int length)
        {
            return Enumerable.Repeat((short)0, length).ToList();
        }

        private List<short> CreateSound16(Note tone, int length)
        {
            List<short> samples = new List<short>(length);
            double Hz = SignalGenerator.CalculateHertzFrequency(tone);
            double tSin = (Math.PI * 2) * Hz / SignalGenerator.SampleRate;
            int time = 0;

            short dataVal = 0;
            // Same envelope as the 8-bit version, scaled to a 32600 peak, which stays inside
            // short's 32767 limit.
            for (double i = 0; i < 127; i++)
            {
                dataVal = (short)(32600 * (i / 127));
                samples.Add((short)(dataVal * Math.Sin(tSin * time)));
                time++;
            }

            double remaining = length - 127;
            for (double i = 0; i < remaining; i++)
            {
                samples.Add((short)(dataVal * Math.Sin(tSin * time)));
                dataVal = (short)(32600 * (1 - (i / remaining)));
                time++;
            }
            samples.AddRange(CreateSilence16(128));

            return samples;
        }
#endregion
    }
}
