/*
 * Stores a key built from a root note and a flavour: the root's data string, its accidental as a
 * display symbol, and a Scale that is built once in the constructor and returned by GetScale.
 */
namespace DorviLix.PCL.Notes
{
    public class KeySignature
    {
        private Scale _scale;
		/// <summary>
		/// The symbol form of the root's accidental (♭, ♯, ♮ or empty); GetName reads it.
		/// </summary>
		string keyAccidental;

        public KeySignature(Note note, KeyFlavour flav, bool useSharps = false)
        {
			KeyNote = note.GetDataString(true);	//No longer removing octave indicator
			keyAccidental = NoteUtility.ConvertAccidentalToSymbolString(note.ActiveAccidental);
            KeyFlavour = flav;
            _scale = new Scale(note.GetDataString(true), KeyFlavour, -20);
        }

		public KeySignature(Note note, KeyFlavour flav, int position)
		{
			KeyNote = note.GetDataString (true);	//No longer removing octave indicator
			keyAccidental = NoteUtility.ConvertAccidentalToSymbolString (note.ActiveAccidental);
			KeyFlavour = flav;
			KeyPosition = position;
			_scale = new Scale (note.GetDataString (true), KeyFlavour, position);
		}

        public KeyFlavour KeyFlavour { get; set; }
        public string KeyNote { get; set; }
        public int KeyPosition { get; set; }

        public string GetName()
        {
            // The name is the first character of KeyNote, then the accidental symbol, then the
            // flavour's enum name, so a sharp root in Major reads as that character followed by ♯
            // Major.
            return string.Format("{0}{1} {2}", KeyNote[0], keyAccidental, KeyFlavour.ToString());
        }

        public Scale GetScale()
        {
            return _scale;
        }
    }
}
