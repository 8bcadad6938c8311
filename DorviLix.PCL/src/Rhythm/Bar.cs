/*
 * Turns a list of beat sets into one bar, keeping three views of it: the source sets for cloning,
 * a flat note list parsed from their values, and one display string per set. The constructor fills
 * notes and display strings. ApplyScale later gives each note a pitch, and Mangle swaps one
 * display string through a BeatFactory.
 */
using DorviLix.PCL.Core;
using DorviLix.PCL.Notes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Rhythm
{
    public class Bar
    {
        /// <summary>
        /// Holds beats that correspond to drum patterns for easy cloning.
        /// </summary>
        List<BeatSet> beatsForCloning;

        public List<RhythmNote> Beats { get; private set; }
        public List<string> DisplayList;
        Random _random;

        public Bar (List<BeatSet> beats)
        {
            beatsForCloning = beats;
            _random = new System.Random();
            Beats = ConvertToNotes(beats);
            CreateDisplayString(beats);
        }

        private void CreateDisplayString(List<BeatSet> beats)
        {
            DisplayList = new List<string>();

            double position = 0; 
            
            foreach (BeatSet b in beats)
            {
                // && binds tighter than ||, so in a bar of exactly four beats only the set
                // starting one beat in uses its alternate form, and with any other total every set
                // does; e.g. lengths 1, 2, 1 start at 0, 1, 3, so only the two-beat set is
                // alternate.
                if (position==1 && beats.Sum(x=>x.LengthInBeats)==4 || beats.Sum(x=>x.LengthInBeats) != 4)
                    DisplayList.Add(b.AlternateForm);
                else
                    DisplayList.Add(b.DisplayForm);

                position += b.LengthInBeats;
            }
        }

        /// <summary>
        /// Goes back through the constructor, so the copy gets its own notes and display list and
        /// mangling it leaves this bar's display strings as they were.
        /// </summary>
        internal Bar Clone()
        {
            List<BeatSet> newset = new List<BeatSet>();

            foreach(var i in beatsForCloning)
            {
                newset.Add(i.Clone());
            }

            return new Bar(newset);
        }

        /// <summary>
        /// Ensures that any lengths over 4 counts are tied properly, 
        /// and also fixes the relative start position of the note.
        /// </summary>
        private void ApplyTiesAndPositions()
        {
            // Positions count from 1 and advance by each length, so lengths 1, 2, 1 give 1, 2, 4.
            double pos = 1;

            foreach (RhythmNote r in Beats)
            {
                r.BeatPosition = pos;
                pos += r.Length;
            }

            if (Beats.Count == 4)
            {
                List<RhythmNote> offBeatNotes = Beats.Where(x => x.BeatPosition == 2).ToList();
                if (offBeatNotes.Count > 0)
                {
                    RhythmNote offBeatNoteToBreak = offBeatNotes.First();
                    double originalLength = offBeatNoteToBreak.Length;

                    // A note on beat 2 longer than one beat is split: length 2 becomes a tied
                    // length 1 plus an inserted B4 note at 2 + (2 - 1) = 3.
                    if (offBeatNoteToBreak.Length > 1)
                    {
                        int bi = Beats.IndexOf(offBeatNoteToBreak);
                        Beats[bi].Length = 1;
                        Beats[bi].IsTied = true;
                        RhythmNote next = new RhythmNote(String.Format("B{0}", (originalLength * 4) - 4))
                        {
                            BeatPosition = Beats[bi].BeatPosition + (originalLength - 1)
                        };

                        Beats.Insert(bi + 1, next);
                    }
                }
            }

            
        }

        public void ApplyScale (Scale scale)
        {
            Random rand = new Random();

            foreach (var rhythmnote in Beats)
            {
                rhythmnote.PitchNote = scale.Notes[rand.Next(0, scale.Notes.Count)];
            }
        }
        

        private List<RhythmNote> ConvertToNotes(List<BeatSet> beatset)
        {
            List<RhythmNote> results = new List<RhythmNote>();


            foreach (BeatSet b in beatset)
            {
                // Each space-separated token becomes one note, so "B1 B2 B1" yields lengths 0.25,
                // 0.5 and 0.25.
                string[] values = b.Values.Split(' ');
                foreach (string s in values)
                {
                    results.Add(new RhythmNote(s));

                }
            }
            return results;

        }

        /// <summary>
        /// Shuffles every display index with the seed and replaces the string at the first one;
        /// Beats are not changed. An empty DisplayList makes positions[0] throw.
        /// </summary>
        public void Mangle (int mangleQuota, BeatFactory factory, int seed)
        {
            List<int> positions = new List<int>();
            for(int i = 0; i < DisplayList.Count; i++)
            {
                positions.Add(i);
            }

            positions = Utils<int>.ShuffleList(positions, seed);

            int pos = positions[0];

            DisplayList[pos] = factory.Replace(DisplayList[pos]);
        }
    }
}
