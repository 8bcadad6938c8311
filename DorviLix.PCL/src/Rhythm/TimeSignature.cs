/*
 * Parses a two-character name like "68" into single-digit Top and Bottom values, keeping the text
 * as Name.
 */
using System;

namespace DorviLix.PCL.Rhythm
{
    /// <summary>
    /// "44" or "68" should be the format it takes.
    /// </summary>
    public class TimeSignature
    {
        public string Name { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }

        public TimeSignature(string format)
        {
            // Longer names such as "128" are rejected; non-digit characters make Convert throw.
            if (format.Length != 2)
                throw new Exception("TimeSignature format invalid. Need something like \"44\" or \"78\"");

            Top = Convert.ToInt32(format[0].ToString());
            Bottom = Convert.ToInt32(format[1].ToString());
            Name = format;
        }
    }
}
