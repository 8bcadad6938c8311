/*
 * Describes one rhythm fragment, deriving its note count, length in beats, rest flag and
 * complexity from a space-separated values string, next to its display and alternate strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Rhythm
{
    public class BeatSet
    {
        public string Values;
        public string DisplayForm;
        public string AlternateForm;
        public bool AlternateIsDifferent;
        public double LengthInBeats;
        public int Count;
        public bool ContainsRests;
        public int Complexity;

        public BeatSet(string v, string displayForm, string altform = "")
        {
            DisplayForm = displayForm;
            if (altform != "")
            {
                AlternateForm = altform;
                AlternateIsDifferent = true;
            }                
            else
            {
                AlternateForm = displayForm;
                AlternateIsDifferent = false;
            }

            Values = v.ToUpper();

            
            List<string> entryVals = Values.Split(' ').ToList();
            Count = entryVals.Count;

            string lengths = Values.Replace("R", "");
            lengths = lengths.Replace("B", "");

            // This is integer division: "B6 R2" gives 8 / 4 = 2, while a sum of 3 would truncate
            // to 0.
            LengthInBeats = lengths.Split(' ').Sum(x=>Convert.ToInt32(x)) / 4;

            ContainsRests = entryVals.Any(x => x.StartsWith("R"));

            // The 1 check comes first, so "B3 B1" gets 2 and "B6 B2" gets 1.
            if (Values.Contains("1"))
            {
                Complexity = 2;
                return;
            }
            else if (Values.Contains("6"))
            {
                Complexity = 1;
                return;
            }

            Complexity = 0;
        }

        public BeatSet Clone ()
        {
            return MemberwiseClone() as BeatSet;
        }
    }
}
