/*
 * Pairs a note with the note a given interval above it. The semitone count is the IntervalID's
 * numeric value, and the display name is built from the enum member's name.
 */
namespace DorviLix.PCL.NoteStructures
{
    public class Interval
    {
        public Notes.Note FirstNote, SecondNote;
        int semitoneDifference;

        public string Name;
        
        public IntervalID interval;
        public Interval(Notes.Note first, IntervalID id)
        {
            this.semitoneDifference = (int)id;
            FirstNote = first;
            // SecondNote is a clone, so shifting it leaves FirstNote unchanged.
            SecondNote = first.Clone();

            SecondNote.ChangeNoteBySemitones(semitoneDifference);

            this.interval = id;
            Name = GetFriendlyName(id);
        }

        /// <summary>
        /// Inserts a space before a digit found three characters from the end, so a name such as
        /// "Perfect5th" becomes "Perfect 5th". Other names come back unchanged. A name shorter than
        /// three characters makes the index negative.
        /// </summary>
        public static string GetFriendlyName(IntervalID id)
        {
            var name = id.ToString();

            var splitIndex = name.Length - 3;
            if(int.TryParse(name[splitIndex].ToString(), out _))
            {
                return name.Insert(splitIndex, " ");
            }

            return name;
        }
    }
}
