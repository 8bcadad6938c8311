using DorviLix.PCL.Core;
using DorviLix.PCL.Notes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Rhythm
{
    public class RhythmGenerator
    {
        DifficultyLevel difficultyLevel;
        public RhythmGenerator(DifficultyLevel diff)
        {
            difficultyLevel = diff;
            factory = new BeatFactory();
            _timesigs = new List<TimeSignature>() { new TimeSignature("44"), new TimeSignature("34"), new TimeSignature("68"), new TimeSignature("54") };
        }

        // all the various TimeSignatures we will accept. perhaps we won't.
        [Obsolete("Refactor this as an Enum, not a string.")]
        List<TimeSignature> _timesigs;
        int _tempo;
        public int Tempo
        {
            get
            {
                return _tempo;
            }
            set
            {
                _tempo = value;
            }
        }

        TimeSignature _timesignature;
        /// <summary>
        /// Should be all we need to slap on to generate the time signature.
        /// </summary>
        public TimeSignature TimeSignature
        {
            get
            {
                return _timesignature;
            }
        }

        /// <summary>
        /// Sets the time signature to one of "44", "68", etc. These are mathematically parse-able
        /// when we receive them on the other end.
        /// </summary>
        public void SetTimeSignature(string timesig)
        {
            _timesignature = new TimeSignature(timesig);
        }

        /// <summary>
        /// Changes the generator's internal time signature.
        /// </summary>
        public void SetTimeSignature(TimeSignature timesig)
        {
            _timesignature = timesig;
        }
        BeatFactory factory;
        /// <summary>
        /// Creates a Rhythm MasterStructure for a entire rhythm run game.
        /// </summary>
        /// <param name="length">Number of rhythm structures to recall.</param>
        /// <param name="isChallenge">When true, difficultyLevel will ignore parameter difficultyLevel be automatically increased over time.</param>
        public List<RhythmEvent> CreateRhythmGame(int length, bool isChallenge = false)
        {
            Random rand = new Random();
            List<RhythmEvent> events = new List<RhythmEvent>();
            if (isChallenge)
                difficultyLevel = DifficultyLevel.Basic;

            int interval = length / 4;

            for (int i = 0; i < length; i++)
            {
                if (i > 0)
                {
                    // interval is zero when length is under 4, so the check avoids a modulo by
                    // zero and leaves difficulty unchanged.
                    if (isChallenge && interval > 0 && (i % interval == 0))
                    {
                        if (difficultyLevel < DifficultyLevel.Expert)
                            difficultyLevel += 1;
                    }
                }

                // Every event has exactly two bars.
                events.Add(GenerateRhythmEvent(2, rand));

            }
            return events;
        }

        public BeatFactory GetFactory()
        {
            return factory;
        }

        /// <summary>
        /// Picks a major scale rooted within five semitones below to four above A4, a new time
        /// signature and tempo, then pitches every beat from that scale.
        /// </summary>
        RhythmEvent GenerateRhythmEvent(int barcount, Random rand)
        {
            Note basenote = new Note("A4");
            // Next(-5, 5) excludes the upper bound, so the shift runs from -5 to +4.
            basenote.ChangeNoteBySemitones(rand.Next(-5, 5), Accidental.Flat);
            Scale scale = new Scale(basenote.GetDataString(false), KeyFlavour.Major, -20);

            NewTimeSignature(rand);
            NewTempo(rand);

            List<Bar> bars = factory.NewRhythmList(barcount, difficultyLevel, _timesignature, rand);

            foreach(var b in bars)
            {
                b.ApplyScale(scale);
            }

            return new RhythmEvent
            {
                Bars = bars,
                TimeSig = _timesignature,
                Tempo = _tempo
            };
        }



        /// <summary>
        /// Basic always uses 4/4; the intermediate level draws from 4/4 and 3/4; Expert also allows
        /// 6/8 and 5/4.
        /// </summary>
        void NewTimeSignature(Random rand)
        {
            if (difficultyLevel == DifficultyLevel.Basic )
            {
                _timesignature = _timesigs[0];
                return;
            }

            List<string> curTimeSigs = new List<string>()
            {
                "44",
                "34"
            };
            if (difficultyLevel == DifficultyLevel.Expert)
            {
                curTimeSigs.Add("68");
                curTimeSigs.Add("54");
            }

            // Next's upper bound is exclusive, so every listed signature can be chosen.
            _timesignature = new TimeSignature(curTimeSigs[rand.Next(0, curTimeSigs.Count)]);
        }

        /// <summary>
        /// Tempo is 60 plus a multiple of 4 from 0 to 13, giving 60 to 112 in steps of 4.
        /// </summary>
        void NewTempo(Random rand)
        {
            _tempo = (60 + (rand.Next(0, 14)) * 4);
        }
    }
}
