using System;
using System.Linq;

namespace DorviLix.PCL.Notes
{
	/// <summary>
	/// Clef range spans 13 stave positions, from two steps below the first line to ten above it.
	/// </summary>
	public class Clef
	{
		private Clef (Clefs name, string firstLineNote)
		{
			ClefName = name;
			FirstLineNote = firstLineNote;
		}

		public Clefs ClefName
		{
			get;
			private set;
		}

		public string FirstLineNote
		{
			get;
			set;
		}

		public static Clef GetClef(Clefs clef)
		{
			switch (clef)
			{
				case Clefs.Treble:
					return new Clef (Clefs.Treble, "E4");
				case Clefs.Bass:
					return new Clef (Clefs.Bass, "G2");
				case Clefs.Alto:
					return new Clef (Clefs.Alto, "F3");
				case Clefs.Tenor:
					return new Clef (Clefs.Tenor, "D3");
				default:
					throw new Exception ("no clef provided");
			}
		}

		/// <summary>
		/// Gets the note at position index.  The position index must be from 0-12.
		/// </summary>
		/// <returns>The note at position index.</returns>
		/// <param name="posIndex">Position index.</param>
		public Note GetNoteAtPositionIndex(int posIndex)
		{
			// The lowest drawable position sits two steps below the first line; e.g. treble E4
			// gives C4 as index 0.
			Note firstLowLineNote = NoteUtility.ShiftNoteDownByStavePosition (new Note (FirstLineNote), 2);
			firstLowLineNote.SetPosition (posIndex);	//Set the low line note to the requested stave position
			// Position index counts stave steps up from that low note; e.g. treble index 12 is A5.
			return NoteUtility.ShiftNoteUpByStavePosition (firstLowLineNote, posIndex);	//Find the note object at that stave position
		}

		public int GetPositionIndexOfNote(Note note)
		{
			Note firstLowLineNote = NoteUtility.ShiftNoteDownByStavePosition (new Note (FirstLineNote), 2);

			// The comparison uses the note's operator, not NoteUtility.
			if (note < firstLowLineNote && !Note.AreEqual(note, firstLowLineNote, true, false)) //Note is not on the scale, because it is lower than the lowest note in this clef.  String provided is not the correct clef we're looking for.
			{
				throw new ArgumentOutOfRangeException (string.Format ("{0} is lower than the lowest note on the {1} clef: {2}", note.GetDataString(false), ClefName, NoteUtility.ShiftNoteDownByStavePosition (new Note (FirstLineNote), 2).GetDataString(false)));
			}

			int i = 0;
			while (i < 13)	//Upper bound on the notes in the clef
			{
				// Letter and octave must match, so any spelling on that line gives the same index.
				if (Note.AreEqual (firstLowLineNote, note, true, false)) //Notes are equal in notehierarchy base frequency, but not that they have the same data string - etc, same note, different accidentals or spellings
				{
					break;
				}

				i++;
				firstLowLineNote = NoteUtility.ShiftNoteUpByStavePosition (firstLowLineNote, 1);
			}


			if (i >= 13)
			{
				throw new ArgumentOutOfRangeException (string.Format ("{0} is higher than the highest note on the {1} clef: {2}", note.GetDataString(false), ClefName, NoteUtility.ShiftNoteUpByStavePosition (new Note (FirstLineNote), 10).GetDataString(false)));
			}


			return i;
		}

		public int GetPositionIndexOfNote(string note)
		{
			return GetPositionIndexOfNote (new Note (note));
		}

		/// <summary>
		/// Same search as GetPositionIndexOfNote, but returns false instead of throwing.
		/// </summary>
		public bool IsPositionOfNoteValid(Note note)
		{
			Note firstLowLineNote = NoteUtility.ShiftNoteDownByStavePosition (new Note (FirstLineNote), 2);

			if (note < firstLowLineNote && !Note.AreEqual(note, firstLowLineNote, true, false)) //Note is not on the scale, because it is lower than the lowest note in this clef.  String provided is not the correct clef we're looking for.
			{
				return false;
			}

			int i = 0;
			while (i < 13)	//Upper bound on the notes in the clef
			{
				if (Note.AreEqual (firstLowLineNote, note, true, false)) //Notes are equal in notehierarchy base frequency, but not that they have the same data string - etc, same note, different accidentals or spellings
				{
					break;
				}

				i++;
				firstLowLineNote = NoteUtility.ShiftNoteUpByStavePosition (firstLowLineNote, 1);
			}


			if (i >= 13)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Highest note allowed, a semitone above the top position when raising keeps the same
		/// letter; e.g. treble A5 becomes A sharp 5.
		/// </summary>
		public Note Max()
		{
			Note firstHighLineNote = NoteUtility.ShiftNoteUpByStavePosition (new Note (FirstLineNote), 10);
			Note firstHighLineNote2 = NoteUtility.ShiftNoteUpByStavePosition(new Note (FirstLineNote), 10);
			firstHighLineNote2.ChangeNoteBySemitones(1, Accidental.Sharp);

			if (firstHighLineNote2.BaseNote == firstHighLineNote.BaseNote)
			{
				return firstHighLineNote2;
			}

			return firstHighLineNote;
		}

		/// <summary>
		/// Lowest note allowed, a semitone below the bottom position when lowering keeps the same
		/// letter; e.g. treble C4 stays C4 since lowering changes the letter.
		/// </summary>
		public Note Min()
		{
			Note firstLowLineNote = NoteUtility.ShiftNoteDownByStavePosition (new Note (FirstLineNote), 2);
			Note firstLowLineNote2 = NoteUtility.ShiftNoteDownByStavePosition(new Note (FirstLineNote), 2);
			firstLowLineNote2.ChangeNoteBySemitones(-1, Accidental.Flat);

			if (firstLowLineNote2.BaseNote == firstLowLineNote.BaseNote)
			{
				return firstLowLineNote2;
			}

			return firstLowLineNote;
		}
	}
}
