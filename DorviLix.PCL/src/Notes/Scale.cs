/*
 * Builds a seven-note major or minor scale from a root by stepping a semitone formula through
 * Note.ChangeNoteBySemitones. It stores the root, the six notes above it, and the root again an
 * octave up. That stepping spells only naturals and flats, so a scale that repeats a letter is
 * rebuilt using sharps. If letters still repeat, naturals are respelled, and as a last resort the
 * first attempt is patched in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Notes
{
    public class Scale
    {
        /// <summary>
        /// Joins the letter, accidental symbol and flavour name, all read from RootNote, which
        /// CreateScale may respell.
        /// </summary>
        public string Name
        {
            get { return string.Format("{0}{1} {2}", RootNote.BaseNote, NoteUtility.ConvertAccidentalToSymbolString(RootNote.ActiveAccidental), ScaleFlavour.ToString()); }
        }
        public List<Note> Notes { get; set; }

        public Note RootNote { get; set; }

        public KeyFlavour ScaleFlavour { get; set; }



        public Scale(string root, KeyFlavour scaleFlavour, int position = -20)
        {
            RootNote = new Note(root);

            this.ScaleFlavour = scaleFlavour;

            CreateScale();
        }

        /// <summary>
        /// Comma-joined octave-free spellings, each respelled toward acc where a note carries the
        /// other accidental.
        /// </summary>
        public string ToString(Accidental acc)
        {
            return String.Join(",", Notes.Select(x => x.GetDataString(acc)));
        }
        private void CreateScale()
        {
            // chosen scale formula
            int[] scaleformula;
            // Each formula's steps add up to 12 semitones, so the eighth note lands on the root
            // one octave up.
            switch (ScaleFlavour)
            {
                case KeyFlavour.Major:
                    scaleformula = new int[7] { 2, 2, 1, 2, 2, 2, 1 };
                    break;
                case KeyFlavour.Minor:
                    scaleformula = new int[7] { 2, 1, 2, 2, 1, 2, 2 };
                    break;
                default:
                    scaleformula = new int[7] { 2, 1, 2, 2, 1, 2, 2 };
                    break;
            }

            this.Notes = new List<Note>();
         
            Notes.Add(this.RootNote);
            
            foreach (int semitones in scaleformula)
            {
                // Each step starts from a fresh copy of the previous note, so earlier entries are
                // not changed.
                var temp = new Note(Notes.Last().GetDataString(false));

                temp.ChangeNoteBySemitones(semitones);

                Notes.Add(temp);
            }

            // if the count of the scale notes is not 7, the scale
            // has more than one note with the same base Note, aka,
            // not a valid scale
            if (Notes.Select(x => x.BaseNote).Distinct().Count() != 7)
            {
                // Second attempt: a flat root is swapped for its enharmonic, and every flat
                // produced is flipped to a sharp. For example, D major first comes out as D E Gb G
                // A B Db D, only five letters; here Gb and Db become F sharp and C sharp, giving
                // seven.
                List<Note> scaleAttemptTwo = new List<Note>();

                Note attemptTwoRoot;
                if (this.RootNote.ActiveAccidental == Accidental.Flat)
                {
                    attemptTwoRoot = this.RootNote.GetEnharmonic();
                }
                else
                {
                    attemptTwoRoot = this.RootNote.Clone();
                }

                scaleAttemptTwo.Add(attemptTwoRoot);

                foreach (int semitones in scaleformula)
                {
                    Note temp = new Note(scaleAttemptTwo.Last().GetDataString(false));

                    temp.ChangeNoteBySemitones(semitones);

                    if (temp.ActiveAccidental == Accidental.Flat)
                    {
                        temp.FlipToEnharmonic();
                    }

                    scaleAttemptTwo.Add(temp);
                }

                // Eight notes show exactly 7 distinct letters only when every letter appears once
                // apart from the repeated root.
                if (scaleAttemptTwo.Select(x => x.BaseNote).Distinct().Count() == 7)
                {
                    this.Notes = scaleAttemptTwo;
                    this.RootNote = attemptTwoRoot;
                    return;
                }
                else
                {
                    // Flips the first natural in each group of repeated letters. The loop stops
                    // entirely at the first group that has no natural.
                    foreach (var noteToFix in scaleAttemptTwo.GroupBy(x => x.BaseNote).Where(x => x.Count() > 1))
                    {
                        var enharmonicsToFix = scaleAttemptTwo.Where(x => x.BaseNote == noteToFix.Key && x.ActiveAccidental == Accidental.None);

                        if (enharmonicsToFix.Count() < 1)
                            break;
                        enharmonicsToFix.First().FlipToEnharmonic();
                    }

                    if (scaleAttemptTwo.Select(x => x.BaseNote).Distinct().Count() == 7)
                    {
                        this.Notes = scaleAttemptTwo;
                        this.RootNote = attemptTwoRoot;
                        return;
                    }
                    else
                    {
                        // Last resort: patches the first attempt in place, skipping any group on
                        // the root's letter, and keeps the original RootNote without checking the
                        // letter count again.
                        foreach (var noteToFix in Notes.GroupBy(x => x.BaseNote).Where(x => x.Count() > 1))
                        {
                            if (noteToFix.Key != this.RootNote.BaseNote)
                            {
                                Notes.Where(x => x.BaseNote == noteToFix.Key && x.ActiveAccidental == Accidental.None).First().FlipToEnharmonic();
                            }
                        }
                    }
                }
            }
        }
    }
}
