/*
 * Declares a parameterless void delegate, used as the type of the audio utility's Loaded and
 * PlaybackFinished events.
 */
namespace ZalneDorForms
{
    public delegate void NullReturnEvent();
}
