/*
 * Models one pitch as a letter A–G, an accidental and a single-digit octave, all parsed from a
 * short data string. ApplyKey, ChangeNoteBySemitones and FlipToEnharmonic rebuild that string
 * after changing the fields, because GetEnharmonic and the sharp branch of ChangeNoteBySemitones
 * re-parse it. AreEqual and the ==, !=, < and > operators treat enharmonic spellings as one pitch.
 * Otherwise they order notes by octave, then by letter from C to B, then flat, natural, sharp.
 * Equals and GetHashCode compare every field instead, so C sharp and D flat are == but not Equals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorviLix.PCL.Notes
{
    // this class represents a note localized without a clef/key
    [System.Diagnostics.DebuggerDisplay("{BaseNote.ToString()} {ActiveAccidental} ({Octave})")]
    public class Note : IComparable
    {
        /// <summary>
        /// The pitch logic never reads this flag; only Equals and GetHashCode include it.
        /// </summary>
        public bool IsBossNote;

        public Accidental ActiveAccidental

        {
            get { return _activeAccidental; }
        }

        // gets BaseNote of the note without modifications
        public char BaseNote
        {
            get { return _baseNote; }
        }

        public int Octave
        {
            get { return _octave; }
        }


        /// <summary>
        /// Expects a letter, then an optional single octave digit, then an optional accidental
        /// character. Lowercase letters are accepted, and an empty string fails at the first index.
        /// "C" gives octave 0 and no accidental. "E4" gives octave 4 with the accidental left at
        /// its default. A letter followed by a non-digit reads that character as the accidental, at
        /// octave 0. position pre-fills the clef position cache, where -1 means not yet computed.
        /// </summary>
        public Note(string datastring, int position = -1)
        {
            _dataString = datastring;
            _position = position;

            int octaveTemp = 0;

            // A - G
            _baseNote = datastring.ToUpper()[0];

            // This range check works because the letters A to G have consecutive character codes.
            if (_baseNote > 'G' || _baseNote < 'A')
            {
                throw new ArgumentOutOfRangeException("BaseNote of the note is not between A and G");
            }


            if (datastring.Length == 1)
            {
                _activeAccidental = Accidental.None;
            }

            // checks for the octave
            else if (int.TryParse(datastring[1].ToString(), out octaveTemp))
            {
                // A third character is read only after an octave digit, and any further characters
                // are ignored.
                if (datastring.Length == 3)
                    _activeAccidental = NoteUtility.ConvertStringToAccidental(datastring[2].ToString());
            }
            else
                _activeAccidental = NoteUtility.ConvertStringToAccidental(datastring[1].ToString());

            _octave = octaveTemp;
        }

        /// <summary>
        /// The pitch logic never uses this array; only Equals and GetHashCode read it, and every
        /// instance holds the same contents.
        /// </summary>
        private string[] chromaticList = { "A", "AS", "B", "C", "CS", "D", "DS", "E", "F", "FS", "G", "GS" };
        /// <summary>
        /// Returns false if either note is null, so two nulls are not equal here or through ==.
        /// With checkAccidentals false it compares letters only, plus the octave if checkOctave is
        /// set. Otherwise enharmonic spellings count as equal.
        /// </summary>
        public static bool AreEqual(Note n1, Note n2, bool checkOctave, bool checkAccidentals = true)
        {
            if ((object)n2 == null)
            {
                return false;
            }

            if ((object)n1 == null)
            {
                return false;
            }

            if (!checkAccidentals)
            {
                if (checkOctave && n1.Octave != n2.Octave)
                {
                    return false;
                }

                if (n1.BaseNote == n2.BaseNote)
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (checkOctave)
                {
                    // Spellings on either side of the B–C boundary carry different octave numbers.
                    // This path matches them through their enharmonics before the strict octave
                    // test below can reject them, for example a B sharp in octave 3 against C in
                    // octave 4.
                    if (n1.BaseNote == 'B' || n1.BaseNote == 'C')
                    {
                        if (n1.BaseNote == n2.GetEnharmonic().BaseNote || n1.GetEnharmonic().BaseNote == n2.BaseNote)
                        {
                            if (n1.Octave == n2.GetEnharmonic().Octave || n1.GetEnharmonic().Octave == n2.Octave)
                            {
                                if (n1.ActiveAccidental == n2.GetEnharmonic().ActiveAccidental || n1.GetEnharmonic().ActiveAccidental == n2.ActiveAccidental)
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    if (n1.Octave != n2.Octave)
                    {
                        return false;
                    }
                }

                // Matches the same spelling directly or through either note's enharmonic. For
                // example, C sharp against D flat passes the second test, because D flat's
                // enharmonic is C sharp.
                if (n1.BaseNote == n2.BaseNote && n1._activeAccidental == n2._activeAccidental)
                {
                    return true;
                }
                if (n1.BaseNote == n2.GetEnharmonic().BaseNote && n1._activeAccidental == n2.GetEnharmonic()._activeAccidental)
                {
                    return true;
                }
                if (n1.GetEnharmonic().BaseNote == n2.BaseNote && n1.GetEnharmonic()._activeAccidental == n2._activeAccidental)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares with both octave and accidentals, so enharmonic spellings in the same octave
        /// are not unequal.
        /// </summary>
        public static bool operator !=(Note note1, Note note2)
        {
            return !Note.AreEqual(note1, note2, true);
        }

        /// <summary>
        /// Equal pitches return false first. Then the lower octave wins. Within one octave, letters
        /// run C D E F G A B, and notes sharing a letter order flat before natural before sharp.
        /// For example, C4 &lt; A4 is true because C is above 'B' and A is not.
        /// </summary>
        public static bool operator <(Note note1, Note note2)
        {
            //can't be less than if equal.
            if (Note.AreEqual(note1, note2, true))
                return false;

            //lower octaves are less than higher octaves
            if (note1.Octave < note2.Octave)
            {
                return true;
            }
            else if (note1.Octave > note2.Octave)
            {
                return false;
            }
            else
            {
                if (note1.BaseNote == note2.BaseNote)
                {
                    if (note1.ActiveAccidental == Accidental.Sharp && note2.ActiveAccidental != Accidental.Sharp)
                    {
                        return false;
                    }
                    if (note1.ActiveAccidental == Accidental.None && note2.ActiveAccidental == Accidental.Flat)
                    {
                        return false;
                    }
                    if (note1.ActiveAccidental == note2.ActiveAccidental)
                    {
                        return false;
                    }
                    return true;
                    //else flat < natural or natural < sharp
                }

                else if (note1.BaseNote > 'B' && note2.BaseNote > 'B')
                {
                    return note1.BaseNote < note2.BaseNote;
                }
                else if (note1.BaseNote > 'B' && note2.BaseNote <= 'B')
                {
                    // Letters C to G start the octave, so any of them comes before A or B.
                    return true;
                }
                else if (note1.BaseNote <= 'B' && note2.BaseNote > 'B')
                {
                    return false;
                }
                else
                {
                    return note1.BaseNote < note2.BaseNote;
                }
            }
        }

        public static bool operator ==(Note note1, Note note2)
        {
            return AreEqual(note1, note2, true);
        }

        /// <summary>
        /// Mirrors &lt;, using the same octave, letter and accidental order.
        /// </summary>
        public static bool operator >(Note note1, Note note2)
        {
            if (Note.AreEqual(note1, note2, true))
                return false;

            //higher octaves are greater than lower octaves
            if (note1.Octave > note2.Octave)
            {
                return true;
            }
            if (note1.Octave < note2.Octave)
            {
                return false;
            }
            else
            {
                if (note1.BaseNote == note2.BaseNote)
                {
                    if (note1.ActiveAccidental == Accidental.Sharp && note2.ActiveAccidental != Accidental.Sharp)
                    {
                        return true;
                    }
                    if (note1.ActiveAccidental == Accidental.None && note2.ActiveAccidental == Accidental.Flat)
                    {
                        return true;
                    }

                    return false;
                }

                else if (note1.BaseNote > 'B' && note2.BaseNote > 'B')
                {
                    return note1.BaseNote > note2.BaseNote;
                }
                else if (note1.BaseNote > 'B' && note2.BaseNote <= 'B')
                {
                    return false;
                }
                else if (note1.BaseNote <= 'B' && note2.BaseNote > 'B')
                {
                    return true;
                }
                else
                {
                    return note1.BaseNote > note2.BaseNote;
                }
            }
        }

        /// <summary>
        /// Gives the note the accidental that its letter carries in the key's scale.
        /// </summary>
        public void ApplyKey(KeySignature currentKey)
        {
            // Skips the first scale note, the root. The scale repeats the root as its last note,
            // so the root's letter is still present. The note's letter must appear in this list,
            // or First below throws.
            var scalenotes = currentKey.GetScale().Notes.Skip(1).Where(x => x.BaseNote == this.BaseNote).ToList();
            
            if(scalenotes.Count() > 1)
            {
                // Next(2, 4) yields 2 or 3, so when the letter occurs more than once the note is
                // left unchanged half the time.
                var rand = new Random().Next(2, 4);

                if (rand % 2 == 0)
                {
                    return;
                }
            }

            // A natural first match means the key leaves this letter unaltered.
            if (scalenotes.First().ActiveAccidental == Accidental.None)
            {
                return;
            }

            var n = scalenotes.Where(x => x.ActiveAccidental != Accidental.None).First();

            // Only the accidental is copied; the letter and octave stay, and the data string is
            // then rebuilt to match.
            this._activeAccidental = n.ActiveAccidental;

            _dataString = GetDataString(false);
        }   

        /// <summary>
        /// Moves the note by semitones instead of setting an accidental directly. It goes down two
        /// at or above max, which is checked first, and up two at or below min. Between the bounds
        /// it goes up one when randomValue exceeds 250, down one otherwise; for example, 251 gives
        /// +1.
        /// </summary>
        public void ApplyRandomAccidental(Note min, Note max, int randomValue)
        {
                if (NoteUtility.IsNoteGreaterThan(this, max) || AreEqual(this, max, true))
                {
                    ChangeNoteBySemitones(-2);
                }
                else if (NoteUtility.IsNoteLessThan(this, min) || AreEqual(this, min, true))
                {
                    ChangeNoteBySemitones(2);
                }                
                else if (randomValue > 250)
                {
                    ChangeNoteBySemitones(1);
                }
                else
                {
                    ChangeNoteBySemitones(-1);
                }                      
        }

        /// <summary>
        /// The result is always spelled as a natural or a flat. C4 + 3 walks d, D, e to E flat 4.
        /// A4 + 3 walks b, B, then C with the octave raised, giving C5. C4 − 1 steps down to B3.
        /// Zero returns before any respelling, so a sharp stays sharp.
        /// </summary>
        public void ChangeNoteBySemitones(int semitones, Accidental preferredAccidental = Accidental.Flat)
        {
            if (semitones == 0)
            {
                return;
            }
            
            // Chromatic order from A flat up to G, where a lowercase letter stands for the flat of
            // that letter.
            var notes = new List<char>() { 'a', 'A', 'b', 'B', 'C', 'd', 'D', 'e', 'E', 'F', 'g', 'G' };
            char temp = this.BaseNote;

            // A sharp is respelled as the flat of the next stave letter before walking, because
            // the list holds only flats; E sharp and B sharp are the naturals F and C.
            if (this._activeAccidental == Accidental.Flat)
            {
                temp = char.ToLower(temp);
            }
            else if (this._activeAccidental == Accidental.Sharp)
            {
                // Works on a separate note, so the stave shift does not touch this one before its
                // fields are set below.
                var n = new Note(_dataString);
             
                n = NoteUtility.ShiftNoteUpByStavePosition(n, 1);
                temp = (n.BaseNote == 'C' || n.BaseNote == 'F') ? n.BaseNote : char.ToLower(n.BaseNote);
                this._octave = n.Octave;
            }


            // C flat and F flat are not in the list. 'C' - 1 is 'B' and 'F' - 1 is 'E', their
            // natural equivalents; C flat's B is in the octave below.
            if (temp == 'c' || temp == 'f')
            {
                if (temp == 'c')
                    this._octave -= 1;
                temp = (char)((char.ToUpper(temp)) - 1);
               
            }



            // shift their base note up/down in a chromatic scale
            var indexOfBaseNote = notes.IndexOf(temp);
            // Octaves run from C to B, so the octave rises when stepping up from B and falls when
            // stepping down from C. The list wraps between G and A flat without changing the
            // octave.
            if (semitones > 0)
            {
                while (semitones != 0)
                {
                    semitones--;

                    if (temp == 'B')
                    {
                        this._octave += 1;
                    }
                    if (temp == 'G')
                    {
                        indexOfBaseNote = 0;
                    }
                    else indexOfBaseNote = indexOfBaseNote + 1;

                    temp = notes[indexOfBaseNote];                    

                }
            }
            else
            {
                while (semitones != 0)
                {
                    semitones++;

                    if (temp == 'C')
                    {
                        this._octave -= 1;
                    }
                    if (temp == 'a')
                    {
                        indexOfBaseNote = notes.Count() - 1;
                    }
                    else indexOfBaseNote = indexOfBaseNote - 1;

                    temp = notes[indexOfBaseNote];                    
                }
            }

            // Maps the list spelling back to the note: a lowercase entry becomes the flat of its
            // uppercase letter.
            if (Char.IsLower(temp))
            {
                this._baseNote = char.ToUpper(temp);
                this._activeAccidental = Accidental.Flat;
            }
            else
            {
                this._baseNote = temp;
                this._activeAccidental = Accidental.None;
            }

            _dataString = GetDataString(false);
        }

        /// <summary>
        /// Shallow copy. The fields are value types and strings, and the chromaticList array is
        /// shared but never written.
        /// </summary>
        public Note Clone()
        {
            return this.MemberwiseClone() as Note;
        }

        /// <summary>
        /// Throws for any argument that is not exactly a Note. Otherwise it tries &gt;, then ==,
        /// then &lt;, and reaches the final throw only if none of them holds.
        /// </summary>
        public int CompareTo(object n2)
        {
            if (n2.GetType() != typeof(Note))
            {
                throw new Exception("wrong type");
            }

            if (this > (n2 as Note))
            {
                return 1;
            }
            else if (this == n2 as Note)
            {
                return 0;
            }
            else if (this < (n2 as Note))
            {
                return -1;
            }
            throw new Exception("fail here? implement comparable properly");
        }

        public void FlipToEnharmonic()
        {
            var clone = GetEnharmonic();
            this._baseNote = clone.BaseNote;
            this._octave = clone.Octave;
            this._activeAccidental = clone.ActiveAccidental;

            this._dataString = GetDataString(false);
        }
        
        /// <summary>
        /// Writes the letter, then the octave unless ignoreOctave is set, then the accidental's
        /// string form, in the same order the constructor reads them.
        /// </summary>
        public string GetDataString(bool ignoreOctave)
        {
            if (ignoreOctave)
            {
                return String.Format("{0}{1}", _baseNote, NoteUtility.ConvertAccidentalToString(_activeAccidental));
            }
            else
            {
                return String.Format("{0}{1}{2}", _baseNote, Octave, NoteUtility.ConvertAccidentalToString(_activeAccidental));
            }
        }

        /// <summary>
        /// Spells the note without its octave, using the requested accidental where possible. A
        /// natural, or a note already carrying acc, is returned as it is. Otherwise the enharmonic
        /// spelling is used, so D flat asked for as sharp gives C sharp.
        /// </summary>
        public string GetDataString(Accidental acc)
        {
            if(acc == this.ActiveAccidental || this.ActiveAccidental == Accidental.None)
            {
                return String.Format("{0}{1}", BaseNote, NoteUtility.ConvertAccidentalToString(_activeAccidental));
            }

            var note = GetEnharmonic();
            
            return String.Format("{0}{1}", note.BaseNote, NoteUtility.ConvertAccidentalToString(note.ActiveAccidental));
        }

        /// <summary>
        /// Returns a new note and leaves this one unchanged. Flats move down one letter and become
        /// sharps, and sharps move up one letter and become flats. Naturals B and E become flats of
        /// the next letter up, and C and F become sharps of the letter below. Any other natural
        /// comes back as a copy.
        /// </summary>
        public Note GetEnharmonic()
        {
            // Re-parsed from the data string, so the result depends on that string being current.
            var temp = new Note(this._dataString);
            switch(this.GetDataString(true))
            {
                // These four octave-free spellings map to naturals. The B and C cases cross the
                // octave boundary, so they shift the octave by one.
                case "BS":
                    return new Note(string.Format("C{0}", (Octave +1)));
                case "CL":
                    return new Note(string.Format("B{0}", (Octave - 1)));
                case "ES":
                    return new Note(string.Format("F{0}", Octave));
                case "FL":
                    return new Note(string.Format("E{0}", Octave));
            }

            if (_activeAccidental == Accidental.Flat)
            {
                temp = NoteUtility.ShiftNoteDownByStavePosition(temp, 1);
                temp._activeAccidental = Accidental.Sharp;
            }
            else if (this._activeAccidental == Accidental.Sharp)
            {                
                temp = NoteUtility.ShiftNoteUpByStavePosition(temp, 1);
                temp._activeAccidental = Accidental.Flat;                
            }
            else if (this._activeAccidental == Accidental.None)
            {
                if(temp.BaseNote == 'B' || temp.BaseNote =='E')
                {
                    temp = NoteUtility.ShiftNoteUpByStavePosition(temp, 1);

                    temp._activeAccidental = Accidental.Flat;
                }
                else if (temp.BaseNote == 'C' || temp.BaseNote == 'F')
                {
                    temp = NoteUtility.ShiftNoteDownByStavePosition(temp, 1);
                    temp._activeAccidental = Accidental.Sharp;
                }
            }

            return temp;
        }

        /// <summary>
        /// Cached clef position, where a negative value means it has not been looked up yet.
        /// </summary>
        int _position = -1;
        public int GetPosition(Clef clef)
        {
            // Looks the position up once, using a fresh note built from the data string, and
            // reuses the stored value after that.
            if (_position < 0)
            {
                this._position = clef.GetPositionIndexOfNote(new Note(this.GetDataString(false)));
            }
            return this._position;
        }
        public bool IsPositionValid(Clef clef)
        {
            return clef.IsPositionOfNoteValid(new Note(this.GetDataString(false)));
        }
        /// <summary>
        /// Negative values are ignored, so this method cannot clear the cache.
        /// </summary>
        public void SetPosition(int value)
        {
            if (value > -1)
            {
                this._position = value;
            }
        }



        private char _baseNote;
        /// <summary>
        /// Private setter, so only code in this class, such as GetEnharmonic on the notes it
        /// builds, can change the accidental.
        /// </summary>
        private Accidental _activeAccidental { get; set; }
        /// <summary>
        /// The parseable form of the note, re-read by GetEnharmonic and by the sharp branch of
        /// ChangeNoteBySemitones.
        /// </summary>
        private string _dataString;
        private int _octave;


        /// <summary>
        /// Strict field-by-field equality, including IsBossNote, the data string and the cached
        /// position, unlike ==, which accepts enharmonic spellings.
        /// </summary>
        public override bool Equals(object obj)
        {
            var note = obj as Note;
            return (object)note != null &&
                   IsBossNote == note.IsBossNote &&
                   _baseNote == note._baseNote &&
                   _dataString == note._dataString &&
                   _octave == note._octave &&
                   _position == note._position &&
                   StructuralComparisons.StructuralEqualityComparer.Equals(chromaticList, note.chromaticList) &&
                   ActiveAccidental == note.ActiveAccidental &&
                   BaseNote == note.BaseNote &&
                   Octave == note.Octave &&
                   this._activeAccidental == note._activeAccidental;
        }

        /// <summary>
        /// Mixes the same fields that Equals compares, so objects that are Equals get the same
        /// hash. The multiplications wrap on overflow in C#'s default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1206400042;
            hashCode = hashCode * -1521134295 + IsBossNote.GetHashCode();
            hashCode = hashCode * -1521134295 + _baseNote.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_dataString);
            hashCode = hashCode * -1521134295 + _octave.GetHashCode();
            hashCode = hashCode * -1521134295 + _position.GetHashCode();
            hashCode = hashCode * -1521134295 + StructuralComparisons.StructuralEqualityComparer.GetHashCode(chromaticList);
            hashCode = hashCode * -1521134295 + ActiveAccidental.GetHashCode();
            hashCode = hashCode * -1521134295 + BaseNote.GetHashCode();
            hashCode = hashCode * -1521134295 + Octave.GetHashCode();
            hashCode = hashCode * -1521134295 + _activeAccidental.GetHashCode();
            return hashCode;
        }
    }
}
