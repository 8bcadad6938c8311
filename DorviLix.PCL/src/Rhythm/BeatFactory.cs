/*
 * Holds a fixed catalogue of beat sets and draws from it to build bars, each filled to the time
 * signature's beat count from a shuffled, difficulty-filtered pool. Replace picks a substitute
 * display string of the same length for mangling. The constructor fills the catalogue before
 * either is used.
 */
using DorviLix.PCL.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Rhythm
{
    public class BeatFactory
    {
        private List<BeatSet> _beatSet;
        private Random random;

        public BeatFactory()
        {
            ConstructBeatList();
            random = new Random();
        }

        /// <summary>
        /// Each bar gets its own seed in [0, 10000) drawn from the caller's Random.
        /// </summary>
        public List<Bar> NewRhythmList(int bars, DifficultyLevel diff, TimeSignature ts, Random random)
        {
            List<Bar> results = new List<Bar>();

            for (int i = 0; i < bars; i++)
            {
                results.Add(new Bar(GetBeatSetList(ts, diff, random.Next(0, 10000))));
            }

            return results;
        }

        List<BeatSet> GetBeatSetList(TimeSignature ts, DifficultyLevel df, int seed)
        {
            List<BeatSet> results = new List<BeatSet>();
            // number of beats in a measure. Not applicable to beat-containing drum patterns.
            int beatCount = ts.Top / (ts.Bottom / 4);

            // Integer division: 4/4 gives 4 / (4 / 4) = 4 beats and 6/8 gives 6 / (8 / 4) = 3; a
            // bottom below 4 makes the divisor zero.
            Random rand = new Random();
            // The difficulty's integer value caps Complexity, so 0 admits only sets with no 1- or
            // 6-unit notes.
            int maxComplexity = (int)df;

            List<BeatSet> available = Utils<BeatSet>.ShuffleList(_beatSet.Where(x => x.Complexity <= maxComplexity).ToList(), seed);
            int i = 0;
            while (results.Sum(x => x.LengthInBeats) < beatCount)
            {
                // With at least two beats left, sets of up to two beats qualify, otherwise only
                // one-beat sets; the same index i walks both filtered lists. For 4 beats: a 2-beat
                // set, then a 1-beat set, then at 3 only one-beat sets fit.
                if (results.Sum(x => x.LengthInBeats) + 1 < beatCount)
                    results.Add(available.Where(x => x.LengthInBeats <= 2).ToList()[i]);
                else
                    results.Add(available.Where(x => x.LengthInBeats == 1).ToList()[i]);
                i++;
            }
            return results;
        }

        public List<BeatSet> ConstructBeatList()
        {
            List<BeatSet> results = new List<BeatSet>();
            // Values give lengths in quarter-beat units, so "B6 B2" spans 8 / 4 = 2 beats; only
            // two-beat sets carry a separate alternate form.
            results.Add(new BeatSet("B8", "d", "f_f"));
            results.Add(new BeatSet("R8", "t", "uu"));
            results.Add(new BeatSet("B6 B2", "eh", "f_ij"));
            results.Add(new BeatSet("B2 B6", "ij_f", "ij_f"));
            results.Add(new BeatSet("B6 R2", "ev", "f_hv"));
            results.Add(new BeatSet("R6 B2", "uvh", "uvh"));
            results.Add(new BeatSet("B4", "f", ""));
            results.Add(new BeatSet("R4", "u", ""));
            results.Add(new BeatSet("B2 B2", "ij", ""));
            results.Add(new BeatSet("B3 B1", "lr", ""));
            results.Add(new BeatSet("B2 R2", "hv", ""));
            results.Add(new BeatSet("R2 B2", "vh", ""));
            results.Add(new BeatSet("B2 B1 B1", "ioq", ""));
            results.Add(new BeatSet("B1 B2 B1", "mxr", ""));
            results.Add(new BeatSet("B1 B1 B2", "mnj", ""));
            results.Add(new BeatSet("R2 B1 B1", "vmq", ""));
            results.Add(new BeatSet("B1 R2 B1", "kvk", ""));
            results.Add(new BeatSet("B1 B1 R2", "mqv", ""));
            results.Add(new BeatSet("B1 B1 B1 B1", "mppq", ""));
            results.Add(new BeatSet("B1 B1 B1 R1", "mpqw", ""));
            results.Add(new BeatSet("R1 B1 B1 B1", "wmpq", ""));

            _beatSet = results;
            return _beatSet;
        }

        public string Replace(string stringToReplace)
        {
            List<BeatSet> available;

            // A match of two beats selects the two-beat pool; anything else, unmatched strings
            // included, gets the one-beat pool.
            if (_beatSet.Any(x=>(x.AlternateForm == stringToReplace || x.DisplayForm == stringToReplace)
                                && x.LengthInBeats == 2))
                available = Utils<BeatSet>.ShuffleList(_beatSet.Where(x=>x.LengthInBeats==2).ToList(), -1);
            else
                available = Utils<BeatSet>.ShuffleList(_beatSet.Where(x => x.LengthInBeats == 1).ToList(), -1);

            // Dropping matches keeps the result different from the input; the display form is
            // returned even if the input was an alternate form.
            available.RemoveAll(x => x.AlternateForm == stringToReplace || x.DisplayForm == stringToReplace);
            return available.First().DisplayForm;


        }
    }
}
