/*
 * Encodes a rhythm event as one string: a one-character time-signature code, each bar's display
 * strings with "y" between bars, and a closing "z". LoadRhythmEvent must run before CreateMangled,
 * which copies the loaded bars, changes one display string in the copy and encodes that, leaving
 * the loaded event unchanged.
 */
using DorviLix.PCL.Core;
using DorviLix.PCL.Notes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Rhythm
{
    public class RhythmComposer
    {
        private string _rhythmString;
        private int _tempo;
        RhythmEvent currentEvent;

        public void LoadRhythmEvent (RhythmEvent evt)
        {
            currentEvent = evt;
            _tempo = evt.Tempo;
            _rhythmString = CreateTimeSignatureString(evt.TimeSig);
            _rhythmString += CreateRhythmString(evt.Bars);
            _rhythmString += "z";
        }

        public string CreateMangled (int manglepos, BeatFactory factory, int seed)
        {
            List<Bar> MangledBars = new List<Bar>();
            
            foreach (var b in currentEvent.Bars)
            {
                MangledBars.Add(b.Clone());
            }

            int quota = 1;

            // manglepos must be a valid index into the loaded bars.
            MangledBars[manglepos].Mangle(quota, factory, seed);

            return CreateTimeSignatureString(currentEvent.TimeSig) + CreateRhythmString(MangledBars) + "z";
        }

        public string GetRhythmString ()
        {
            return _rhythmString;
        }

        string CreateTimeSignatureString (TimeSignature ts)
        {
            switch (ts.Name)
            {
                case "44":
                    return "A";
                case "34":
                    return "B";
                case "24":
                    return "E";
                case "54":
                    return "C";
                case "68":
                    return "D";
                // Names not listed fall back to "a".
                default:
                    return "a";
            }
        }

        string CreateRhythmString (List<Bar> bars)
        {
            string results = "";
            int i = 1;

            foreach (var b in bars)
            {
                foreach (var s in b.DisplayList)
                {
                    results += s;
                }
                // The separator goes only between bars: two bars give first + "y" + second, and no
                // bars give "".
                if (i<bars.Count)
                    results += "y";
                i++;
            }

            return results;
        }

        public int GetTempo ()
        {
            return _tempo;
        }
    }

    public class RhythmEvent
    {
        public List<Bar> Bars { get; set; }
        public TimeSignature TimeSig { get; set; }
        public int Tempo { get; set; }

        public RhythmEvent()
        {
            // Starts with an empty list so an event can be encoded before bars are added.
            Bars = new List<Bar>();
        }
    }
}
