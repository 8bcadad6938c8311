/*
 * Names the colour roles that the theme utility turns into actual colours.
 */
namespace ZalneDorForms
{
    public enum ThemeColour
    {
        Background,
        Correct,
        Incorrect,
        Highlight,
        Button,
        Theme
    }
}
