using System;
using System.Collections.Generic;

namespace DorviLix.PCL.Notes
{
	/// <summary>
	/// Note helpers: converts accidental codes and symbols, orders notes by octave and spelling,
	/// and shifts notes by stave positions with octave carry.
	/// </summary>
	public static class NoteUtility
	{
		/// <summary>
		/// Order matters: a note's index is its rank within one octave, so flat, natural and sharp
		/// spellings of a letter sit together (CL &lt; C &lt; CS &lt; DL ...).
		/// </summary>
		static List<string> _noteHierarchy;

		static NoteUtility ()
		{
			_noteHierarchy = new List<string>();
			_noteHierarchy.Add( "CL" );
			_noteHierarchy.Add( "C" );
			_noteHierarchy.Add( "CS" );
			_noteHierarchy.Add( "DL" );
			_noteHierarchy.Add( "D" );
			_noteHierarchy.Add( "DS" );
			_noteHierarchy.Add( "EL" );
			_noteHierarchy.Add( "E" );
			_noteHierarchy.Add( "ES" );
			_noteHierarchy.Add( "FL" );
			_noteHierarchy.Add( "F" );
			_noteHierarchy.Add( "FS" );
			_noteHierarchy.Add( "GL" );
			_noteHierarchy.Add( "G" );
			_noteHierarchy.Add( "GS" );
			_noteHierarchy.Add( "AL" );
			_noteHierarchy.Add( "A" );
			_noteHierarchy.Add( "AS" );
			_noteHierarchy.Add( "BL" );
			_noteHierarchy.Add( "B" );
			_noteHierarchy.Add( "BS" );
		}

		/// <summary>
		/// Accepts lowercase codes; anything other than S, L or N maps to None.
		/// </summary>
		public static Accidental ConvertStringToAccidental(string str)
		{
			switch (str.ToUpper())
			{
				case "S": return Accidental.Sharp;
				case "L": return Accidental.Flat;
				case "N": return Accidental.Natural;

				default:
					return Accidental.None;
			}
		}

		public static string ConvertAccidentalToString(Accidental activeAccidental)
		{
			switch (activeAccidental)
			{
				case Accidental.Sharp: return "S";
				case Accidental.Flat: return "L";
				case Accidental.Natural: return "N";
				default:
					return "";
			}
		}

		public static string ConvertAccidentalToSymbolString(Accidental acc)
		{
			switch (acc)
			{
				case Accidental.Flat: return "♭";
				case Accidental.Sharp: return "♯";
				case Accidental.Natural: return "♮";
				default:
					return "";
			}
		}

		public static int OLDSemitoneDifference(Note a, Note b)
		{
			if (Math.Abs(a.Octave) > 20 || Math.Abs(b.Octave) > 20)
			{
				throw new ArgumentOutOfRangeException("Notes provided have octaves that are ridiculously high.");
			}
			int diff = 0;

			if (Note.AreEqual(a, b, true, true))
			{
				return diff;	//0, which is still equivalent to saying they are the same.
			}
			else if (NoteUtility.IsNoteLessThan(a, b))
			{
				while (!Note.AreEqual(a, b, true, true))
				{
					diff--;
					b.ChangeNoteBySemitones(-1, Accidental.Flat);
				}
			}
			else
			{
				while (!Note.AreEqual(a, b, true, true))
				{
					diff++;
					b.ChangeNoteBySemitones(1, Accidental.Flat);
				}
			}

			return diff * -1;	//Flip it to get the correct sign, since we're moving b towards a
		}

		/// <summary>
		/// Determines the semitone difference between the two notes given.
		/// Magnitude represents the number of semitones needed to add to 'a' to
		/// change it into 'b'.  Positives indicate that 'b' is higher, negatives
		/// indicate that 'b' is lower.
		/// </summary>
		/// <returns>The semitone difference.</returns>
		/// <param name="a">First Note.</param>
		/// <param name="b">Second Note.</param>
		public static int SemitoneDifference(Note a, Note b)
		{
			// Works on a clone because ChangeNoteBySemitones alters the note in place; stepping b
			// itself would change the caller's note.
			Note copyB = b.Clone();

			// Octave limit caps how many one-semitone steps the loops below can take.
			if (Math.Abs(a.Octave) > 20 || Math.Abs(copyB.Octave) > 20)
			{
				throw new ArgumentOutOfRangeException("Notes provided have octaves that are ridiculously high.");
			}

			int diff = 0;

			// With both flags true, equality is taken at pitch level, so enharmonic spellings
			// count as the same note and the result is 0.
			if (Note.AreEqual(a, copyB, true, true))
			{
				return diff;	//0, which is still equivalent to saying they are the same.
			}
			else if ((NoteUtility.IsNoteLessThan(a, copyB)))
			{
				// Steps copyB down one semitone at a time until it meets a; e.g. a = C4, b = E4
				// takes 4 steps, diff = -4, returned as +4.
				while (!Note.AreEqual(a, copyB, true, true))
				{
					diff--;
					copyB.ChangeNoteBySemitones(-1, Accidental.Flat);

					// Stepping past a without meeting it means the two orderings disagree, so the
					// loop would never end.
					if (NoteUtility.IsNoteGreaterThan(a, copyB))
					{
						throw new Exception("failure here");
					}
				}
			}
			else	//a is definitely higher
			{
				while (!Note.AreEqual(a, copyB, true, true))
				{
					diff++;
					copyB.ChangeNoteBySemitones(1, Accidental.Flat);

					if (NoteUtility.IsNoteLessThan(a, copyB))
					{
						throw new Exception("failure here");
					}
				}
			}

			return diff * -1;	//Flip it to get the correct sign, because we moved 'b' towards 'a'.
		}

		/// <summary>
		/// Same octave is ordered by spelling index, not pitch: ES (index 8) sorts below F (index
		/// 10), though both spell the same pitch.
		/// </summary>
		public static bool IsNoteLessThan(Note a, Note b)
		{
			if (Note.AreEqual(a, b, true, true))
			{
				return false;
			}

			if (a.Octave < b.Octave)
			{
				return true;
			}

			if (a.Octave > b.Octave)
			{
				return false;
			}

			if (a.Octave == b.Octave)
			{
				// Spellings outside the 21-entry list, such as double accidentals, cannot be
				// ordered and throw.
				if (_noteHierarchy.IndexOf(a.GetDataString(true)) < 0 || _noteHierarchy.IndexOf(b.GetDataString(true)) < 0)
				{
					throw new Exception("bad here");
				}
				if (_noteHierarchy.IndexOf(a.GetDataString(true)) < _noteHierarchy.IndexOf(b.GetDataString(true)))
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Anything unequal and not lower is treated as higher.
		/// </summary>
		public static bool IsNoteGreaterThan(Note a, Note b)
		{
			if (Note.AreEqual(a, b, true, true))
			{
				return false;
			}

			return !NoteUtility.IsNoteLessThan(a, b);
		}

		/// <summary>
		/// Only the sign of shiftAmount is ignored, so a negative amount still shifts up. Octave
		/// numbers rise on the step from B to C; e.g. A4 shifted up 2 is C5.
		/// </summary>
		public static Note ShiftNoteUpByStavePosition(Note startNote, int shiftAmount)
		{
			//C4 is a C, D4 is a D, E4 is an E, and F4 is an F, G4 is a G, A4 is an A, B4 is a B, C5 is a C
			int oct = startNote.Octave;
			char nt = startNote.BaseNote;

			for (int i = 0; i < Math.Abs(shiftAmount); i++)
			{
				if (nt == 'B')
				{
					oct++;
				}

				if (nt == 'G')
				{
					nt = 'A';
				}
				else if (nt >= 'A' && nt < 'G')
				{
					nt++;
				}
				else
				{
					throw new Exception(string.Format("Note out of bounds: {0}", nt));
				}
			}

			// The returned note is rebuilt from letter and octave only, so any accidental on
			// startNote is dropped.
			return new Note(string.Format("{0}{1}", nt, oct));
		}

		/// <summary>
		/// Octave numbers fall on the step from C to B; e.g. D4 shifted down 2 is B3. The
		/// accidental is dropped as in the up shift.
		/// </summary>
		public static Note ShiftNoteDownByStavePosition(Note n, int shiftAmount)
		{
			//C4 is a C, D4 is a D, E4 is an E, and F4 is an F, G4 is a G, A4 is an A, B4 is a B, C5 is a C
			int oct = n.Octave;
			char nt = n.BaseNote;

			for (int i = 0; i < Math.Abs(shiftAmount); i++)
			{
				if (nt == 'C')
				{
					oct--;
				}

				if (nt == 'A')
				{
					nt = 'G';
				}
				else if (nt > 'A' && nt <= 'G')
				{
					nt--;
				}
				else
				{
					throw new Exception(string.Format("Note out of bounds: {0}", nt));
				}
			}

			return new Note(string.Format("{0}{1}", nt, oct));
		}
	}
}
