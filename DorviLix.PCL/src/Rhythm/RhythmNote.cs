/*
 * Represents one note or rest parsed from strings such as "B6" or "R4,pitch": the letter decides
 * rest, the number is length in quarter-beat units, and an optional comma part is the pitch.
 * GetDatastring writes the same format back, Create builds a pitched note from it, and
 * SetBaseString maps length and tie to a one-letter code.
 */
using DorviLix.PCL.Core;
using DorviLix.PCL.Notes;
using System;
using System.Linq;

namespace DorviLix.PCL.Rhythm
{
    public class RhythmNote
    {
        public RhythmNote(string datastring)
        {
            // Only 'B' marks a sounding note; any other first character is a rest, and an empty
            // string throws.
            if (datastring[0] == 'B')
            {
                IsRest = false;
            }
            else
                IsRest = true;

            string temp = datastring.Split(',')[0];

            // The number after the letter is scaled by 0.25, so "B6" is 1.5 beats.
            Length = 0.25 * Convert.ToDouble(temp.Substring(1, temp.Length - 1));

            if (!datastring.Contains(","))
                PitchNote = null;
            else
            PitchNote = new Note(datastring.Split(',')[1]);

            IsTied = false;

            // -1 stands for a position not yet assigned.
            BeatPosition = -1;
        }

        public static RhythmNote Create (double length, string pitch)
        {
            // Create(1.5, "C4") builds "B6,C4".
            return new RhythmNote("B" + (length * 4) + String.Format(",{0}", pitch));
        }

        /// <summary>
        /// The length value based on an abstracted quarter note.
        /// </summary>
        public double Length { get; set; }
        public bool IsRest { get; set; }
        public bool IsTied { get; set; }
        public double BeatPosition { get; set; }
        public Note PitchNote { get; set; }
        public string BaseString { get; set; }
        public void SetBaseString ()
        {
            string baseString = "";

            if (IsRest)
            {
                // Rests return before the tie suffix, and an unlisted length leaves BaseString
                // unchanged; for notes an unlisted length gives "" or "_".
                switch (Length)
                {
                    case 4:
                        BaseString = "s";
                        break;
                    case 2:
                        BaseString = "t";
                        break;
                    case 1:
                        BaseString = "u";
                        break;
                    case 0.5:
                        BaseString = "v";
                        break;
                    case 0.25:
                        BaseString = "w";
                        break;
                }
                return;
            }

            switch (Length)
            {
                case 4:
                    baseString = "b";
                    break;
                case 3:
                    baseString = "c";
                    break;
                case 2:
                    baseString = "d";
                    break;
                case 1.5:
                    baseString = "e";
                    break;
                case 1:
                    baseString = "f";
                    break;
                case 0.75:
                    baseString = "g";
                    break;
                case 0.5:
                    baseString = "h";
                    break;
                case 0.25:
                    baseString = "k";
                    break;
            }

            if (IsTied)
                baseString += "_";

            BaseString = baseString;

        }

        public bool IsOnBeat ()
        {
            // The unset position -1 also counts as on the beat, since -1 % 1 is zero.
            if (BeatPosition % 1 == 0)
                return true;
            else
                return false;
        }


        public string GetDatastring()
        {
            string result = IsRest ? "R" : "B";

            // Reverses the constructor's scaling: Length 0.5 writes "B2".
            result += (Length * 4).ToString();


            // Compared as object: Note's != holds null != null to be true.
            if ((object)PitchNote != null)
                result += String.Format(",{0}", PitchNote.GetDataString(false));
            return result;
        }
    }
}
