/*
 * Lists the game kinds, Stave and Rhythm, plus a None value.
 */
namespace ZalneDorForms
{
    internal enum GameType
    {
        None,
        Stave,
        Rhythm
    }
}
