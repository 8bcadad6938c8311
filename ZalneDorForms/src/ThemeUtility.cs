/*
 * Maps each of six ThemeColour values to a fixed Color, filled once by the static constructor
 * before any lookup, and returns colours by name.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalneDorForms
{
    public static class ThemeUtility
    {
        private static Dictionary<ThemeColour, Color> colours;

        static ThemeUtility()
        {
            colours = new Dictionary<ThemeColour, Color>();

            colours.Add(ThemeColour.Background, Color.FromHex("#FF092C2D"));
            colours.Add(ThemeColour.Correct, Color.FromHex("#FF1EAC8F"));
            colours.Add(ThemeColour.Incorrect, Color.FromHex("#FFE06851"));
            colours.Add(ThemeColour.Highlight, Color.FromHex("#FF00CCCC"));
            // Eight-digit hex is read as alpha first, so this button colour is partly transparent
            // while the others are opaque.
            colours.Add(ThemeColour.Button, Color.FromHex("#66008080"));
            colours.Add(ThemeColour.Theme, Color.FromHex("#FF008080"));
        }

        public static Color GetColour(ThemeColour colourName)
        {
            // Any ThemeColour not added above makes the indexer throw KeyNotFoundException.
            return colours[colourName];
        }
    }
}
