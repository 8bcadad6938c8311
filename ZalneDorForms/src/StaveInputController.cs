using System;
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL;
using Xamarin.Forms;
using DorviLix.PCL.Notes;
namespace ZalneDorForms
{
    /// <summary>
    /// Class to control the array of buttons used in question input.
    /// </summary>
    internal class StaveInputController
    {
        public Dictionary<string, Button> Inputs;

        public bool IsActive;
        public Accidental ActiveInputAccidental;

        public Note SelectedNote { get; private set; }

        /// <summary>
        /// The idle colour is the theme's partly transparent Button colour. The highlight is fully
        /// opaque.
        /// </summary>
        private Color buttonColor = ThemeUtility.GetColour(ThemeColour.Button);
        private Color buttonHighlightColor = ThemeUtility.GetColour(ThemeColour.Highlight);

        public StaveInputController()
        {
        }

        public delegate void InputDetectHandler(string str);

        public event InputDetectHandler NoteProcessed;

        /// <summary>
        /// Ignored while IsActive is false. Inputs must contain "S" and "L" entries, or an indexer
        /// lookup throws.
        /// </summary>
        public void ProcessInput(string inputData)
        {
            if (!IsActive)
                return;

            // "L" and "S" toggle flat and sharp. Pressing the active one again returns to no
            // accidental. Pressing the other one switches over, so at most one accidental button
            // is highlighted at a time.
            if (inputData == "L" || inputData == "S")
            {
                if (ActiveInputAccidental == Accidental.Flat)
                {
                    ActiveInputAccidental = Accidental.None;
                    DeactivateAccidental(Inputs["L"]);
                    if (inputData == "S")
                    {
                        ActivateAccidental(Inputs["S"]);
                        ActiveInputAccidental = Accidental.Sharp;
                        return;
                    }
                }
                else if (ActiveInputAccidental == Accidental.Sharp)
                {
                    ActiveInputAccidental = Accidental.None;
                    DeactivateAccidental(Inputs["S"]);
                    if (inputData == "L")
                    {
                        ActivateAccidental(Inputs["L"]);
                        ActiveInputAccidental = Accidental.Flat;
                        return;
                    }
                }
                else
                {
                    // Reached only with no accidental active, where inputData is "L" or "S".
                    ActiveInputAccidental = NoteUtility.ConvertStringToAccidental(inputData);
                    ActivateAccidental(Inputs[inputData]);
                    return;
                }
            }
            else if (Inputs.Keys.Contains(inputData))
            {
                // Both accidental buttons are reset before reporting, so the accidental applies to
                // one note only.
                DeactivateAccidental(Inputs["S"]);
                DeactivateAccidental(Inputs["L"]);
                if (NoteProcessed != null)
                    NoteProcessed(inputData + NoteUtility.ConvertAccidentalToString(ActiveInputAccidental));
                ActiveInputAccidental = Accidental.None;
            }
        }

        private void ActivateAccidental(Button button)
        {
            button.BackgroundColor = buttonHighlightColor;
        }

        private void DeactivateAccidental(Button button)
        {
            button.BackgroundColor = buttonColor;
        }
    }
}
