/*
 * Declares an internal Chord type that holds no data and has only an empty constructor.
 */
namespace DorviLix.PCL.NoteStructures
{
    class Chord
    {
        public Chord() { }
    }
}
