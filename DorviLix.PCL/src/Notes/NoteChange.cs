namespace DorviLix.PCL.Notes
{
    /// <summary>
    /// Represents a note (pitch) change event.
    /// </summary>
    public class NoteChange : StaveEvent
    {
        public NoteChange()
        {
            // Tags every new NoteChange with StaveEventType.Note, matching its class.
            Type = StaveEventType.Note;
        }

        public Note NewNote { get; set; }
    }
}
