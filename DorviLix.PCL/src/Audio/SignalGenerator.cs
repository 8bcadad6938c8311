/*
 * Converts a note to hertz by equal temperament: its semitone difference SD from A4 gives 440 ×
 * 2^(SD/12), so SD 12 gives 880.
 */
using System;
using DorviLix.PCL.Notes;

namespace DorviLix.PCL.Audio
{
    public class SignalGenerator
    {
        public const int SampleRate = 44100;

        public static double CalculateHertzFrequency(Note note)
        {
            int SD = NoteUtility.SemitoneDifference(new Note("A4"), note);

            if (SD == 0)
            {
                return 440;
            }
            else
            {
                return (440 * (Math.Pow(2, SD / 12.0)));
            }
        }
    }
}
