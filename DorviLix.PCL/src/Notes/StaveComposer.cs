/*
 * Turns the current note, key and clef into one string of glyph characters for a music font.
 * LoadStaveEvent updates one of the three active values per event, and LoadValues sets all three
 * at once. GetStaveString then joins a clef character, a key field padded to six characters, and
 * the note's accidental and note glyphs. CharacterSets supplies the note glyphs by stave position
 * 0 to 12, and the key glyphs by clef and by sharp or flat direction. Building the note string may
 * call FlipToEnharmonic on ActiveNote, so the note's spelling can change as a side effect.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace DorviLix.PCL.Notes
{
    public class StaveComposer
    {
        public void LoadValues(Note n, KeySignature k, Clef c)
        {
            ActiveNote = n;
            ActiveKey = k;
            ActiveClef = c;
        }

		/// <summary>
		/// Gets or sets the active note.
		/// </summary>
		/// <value>The active note.</value>
		public Note ActiveNote { get; set; }

		/// <summary>
		/// Gets or sets the active key. <see cref="DorviLix.PCL.Notes.KeySignature"/>
		/// </summary>
		/// <value>The active key.</value>
		public KeySignature ActiveKey { get; set; }

		/// <summary>
		/// Gets or sets the active clef. <see cref="DorviLix.PCL.Notes.Clef"/>
		/// </summary>
		/// <value>The active clef.</value>
		public Clef ActiveClef { get; set; }

		/// <summary>
		/// Gets the stave string.  This builds a concatenated string that will be used to write the music stave on iOS and Android.
		/// </summary>
		/// <returns>The stave string.</returns>
		/// <param name="clean">If set to <c>true</c> the string will have all the functional characters, but none of "cosmetic" strings that aid in slight centering.</param>
		public string GetStaveString(bool clean = false)
        {
			string str;
			// The clean form drops the opening f, the closing ae and the spacer, and keeps the key
			// field only when it holds key glyphs.
			if (clean)
			{
				str = BuildClefString();
				// BuildKeyString is padded to six characters, so index 0 always exists. A key with
				// no accidentals gives six spaces and fails this test.
				if (BuildKeyString()[0] != ' ')
				{
					str += BuildKeyString();
				}

				str += BuildNoteString();
			}
			else
			{
	            str = "f";	//Opening control character
	            str += BuildClefString();
	            str += BuildKeyString();
	            str += " ";
	            str += BuildNoteString();
	            str += "ae";	//Closing control character
			}
            return str;
        }

        private string BuildKeyString()
        {
            string keyString = "";
            keyString += CharacterSets.GetKeyStringCharacters(ActiveKey, ActiveClef);
            // Pads the field to exactly six characters; for example, two key glyphs get four
            // spaces. More than six glyphs would give a negative length, and Substring would
            // throw.
            keyString += "      ".Substring(0, 6 - keyString.Length);
            return keyString;
        }

		private string BuildNoteString()
		{
			string noteString = "";
			string accidentalString = "";

			// Collects the scale notes that share the active note's letter; more than one can
			// match.
			var matchingNotesInScale = ActiveKey.GetScale().Notes.Where(x => x.BaseNote == ActiveNote.BaseNote).ToList();

			if (matchingNotesInScale.Count < 1)
			{
				throw new Exception(string.Format("No notes in key: {0} which match base note: {1}", ActiveKey.GetName(), ActiveNote.BaseNote));
			}

			// For an in-key note, a space takes the place of the accidental glyph. The exception
			// is when several scale notes share the letter and the note carries an accidental;
			// then nothing comes before the note glyph.
			if (matchingNotesInScale.Any(x => Note.AreEqual(x, ActiveNote, false, true)))
			{
				if (matchingNotesInScale.Count > 1)
				{
					if (this.ActiveNote.ActiveAccidental == Accidental.None)
					{
						accidentalString += " ";
					}

				}
				else
				{
					accidentalString += " ";
				}
			}
			else
			{
				// For an out-of-key note, the spelling follows the key's direction: sharps become
				// flats in any key whose scale holds a flat, and flats become sharps in a sharp
				// key.
				var sharps = ActiveKey.GetScale ().Notes.Where(x => x.ActiveAccidental == Accidental.Sharp);
				var flats = ActiveKey.GetScale ().Notes.Where(x => x.ActiveAccidental == Accidental.Flat);


				noteString += string.Format ("|{0}|", ActiveNote.GetDataString (Accidental.None));


				if (flats.Count() > 0)  //WE'RE IN A FLAT KEY - REVERSE THE NOTE
				{
					if (ActiveNote.ActiveAccidental == Accidental.Sharp)
					{
						ActiveNote.FlipToEnharmonic ();
						noteString += string.Format ("|{0}|WAS SHARP, FLIPPED", ActiveNote.GetDataString (Accidental.None));
					}
				}
				else if (sharps.Count () > 0 && ActiveNote.ActiveAccidental == Accidental.Flat)
				{
					noteString += string.Format ("|{0}|WAS FLAT, FLIPPED", ActiveNote.GetDataString (Accidental.None));
					ActiveNote.FlipToEnharmonic ();
				}



				// If the respelling puts the note outside the clef's 13 positions, it is flipped
				// to its enharmonic again.
				if (!ActiveNote.IsPositionValid(ActiveClef))
				{
					ActiveNote.FlipToEnharmonic();
				}

				// The accidental glyph comes from the list for the note's accidental, at its stave
				// position. A note with neither sharp nor flat gets a natural sign.
				if (ActiveNote.ActiveAccidental == Accidental.Flat)
				{
					accidentalString += CharacterSets.flatCharacters[ActiveNote.GetPosition(this.ActiveClef)].ToString();
				}
				else if (ActiveNote.ActiveAccidental == Accidental.Sharp)
				{
					accidentalString += CharacterSets.sharpCharacters[ActiveNote.GetPosition(this.ActiveClef)].ToString();
				}
				else
				{
					accidentalString += CharacterSets.naturalCharacters[ActiveNote.GetPosition(this.ActiveClef)].ToString();
				}
			}

			//Note representation, No need to build the string here - it's only 1 char.
			accidentalString += CharacterSets.noteCharacters[ActiveNote.GetPosition(this.ActiveClef)].ToString();


			return accidentalString;
		}

		private void VerifyAndFixUpperBound()
		{
			// Ten stave steps above the first line is the top position, 12; for example, treble E4
			// gives A5. IsNoteGreaterThan orders notes by spelling, not by pitch.
			Note boundNote = NoteUtility.ShiftNoteUpByStavePosition(new Note(ActiveClef.FirstLineNote), 10);

			if (NoteUtility.IsNoteGreaterThan(ActiveNote, boundNote))
			{
				ActiveNote.FlipToEnharmonic();
			}
		}

		private void VerifyAndFixLowerBound()
		{
			// Two steps below the first line is position 0; for example, treble E4 gives C4.
			Note boundNote = NoteUtility.ShiftNoteDownByStavePosition(new Note(ActiveClef.FirstLineNote), 2);

			if (NoteUtility.IsNoteLessThan(ActiveNote, boundNote))
			{
				ActiveNote.FlipToEnharmonic();
			}
		}

		private string BuildClefString()
		{
			// The clef glyph is 'h' shifted by the numeric value of ClefName; for example, a value
			// of 2 gives 'j'.
			return ((char)('h' + (int)ActiveClef.ClefName)).ToString();
		}

		public void LoadStaveEvent(StaveEvent evt)
		{
			// Only the field named by the event's Type changes; any other type leaves all three
			// unchanged.
			switch (evt.Type)
			{
				case StaveEventType.Note: 
					ActiveNote = (evt as NoteChange).NewNote;
					break;
				case StaveEventType.Clef:
					ActiveClef = (evt as ClefChange).NewClef;
					break;
				case StaveEventType.Key:
					ActiveKey = (evt as KeyChange).NewKey;
					break;
				default:
					return;
			}
		}
    }

	/// <summary>
	/// Holds the glyph tables. Each note list has 13 entries, one per stave position 0 to 12 as
	/// returned by GetPosition.
	/// </summary>
	public static class CharacterSets
	{
		readonly public static List<Char> noteCharacters = new List<char> (new char[]{ 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M' });
		readonly public static List<Char> flatCharacters = new List<char> (new char[]{ 'À', 'Á', 'Â', 'Ã', 'Ä', 'Å', 'Æ', 'Ç', 'È', 'É', 'Ê', 'Ë', 'Ì' });
		readonly public static List<Char> sharpCharacters = new List<char> (new char[]{ 'Í', 'Î', 'Ï', 'Ð', 'Ñ', 'Ò', 'Ó', 'Ô', 'Õ', 'Ö', '×', 'Ø', '\u00F9' });
		readonly public static List<Char> naturalCharacters = new List<char> (new char[]{ 'Ù', 'Ú', 'Û', 'Ü', 'Ý', 'Þ', 'ß', 'à', 'á', 'â', 'ã', 'ä', 'å' });

		/// <summary>
		/// Each clef string holds 12 key glyphs. Flat keys read from index 0 and sharp keys from
		/// index 6, taking one glyph per accidental.
		/// </summary>
		readonly static string trebleKeyString = "ÆÉÅÈÄÇ×ÔØÕÒÖ";
		readonly static string bassKeyString = "ÄÇÃÆÂÅÕÒÖÓÐÔ";
		readonly static string altoKeyString = "ÅÈÄÇÃÆÖÓ×ÔÑÕ";
		readonly static string tenorKeyString = "ÇÊÆÉÅÈÑÕÒÖÓ×";

		public static string GetKeyStringCharacters(KeySignature key, Clef clef)
		{
			var notes = key.GetScale().Notes;
			// Counts the accidentals over all scale notes except the last. For example, a scale
			// with two sharps gives 2, so the treble sharp key reads trebleKeyString.Substring(6,
			// 2).
			int count = notes.Take(notes.Count-1).Count (x => x.ActiveAccidental != Accidental.None);

			if (count < 1)
			{
				return "";
			}

			//Need to decide the offset, if the key sig is sharp, the starting index is 6, flats it's 0
			int startingPos = 0;
			if (key.GetScale ().Notes.Any (x => x.ActiveAccidental == Accidental.Sharp))
			{
				startingPos = 6;
			}

			switch (clef.ClefName)
			{
				case Clefs.Treble:
					return trebleKeyString.Substring(startingPos, count);
				case Clefs.Bass:
					return bassKeyString.Substring(startingPos, count);
				case Clefs.Tenor:
					return tenorKeyString.Substring(startingPos, count);
				case Clefs.Alto:
					return altoKeyString.Substring(startingPos, count);
				default:
					throw new Exception("ClefName somehow unassigned, even though therer are only 4 values and it's an enum...");
			}
		}
	}
		
}
