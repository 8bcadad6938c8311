using System;
using System.Collections.Generic;

namespace DorviLix.PCL.Core
{
    /// <summary>
    /// List helpers shared by staves and rhythms.
    /// </summary>
    public static class Utils<T>
    {
        /// <summary>
        /// Returns a shuffled copy of list and leaves list as it is. A seed of 0 or more gives the
        /// same order every time; -1 gives a random order.
        /// </summary>
        public static List<T> ShuffleList(List<T> list, int seed)
        {
            Random rand = seed < 0 ? new Random() : new Random(seed);
            List<T> shuffled = new List<T>(list);

            // Fisher-Yates: each position swaps with a random one at or before it.
            for (int i = shuffled.Count - 1; i > 0; i--)
            {
                int j = rand.Next(0, i + 1);
                T temp = shuffled[i];
                shuffled[i] = shuffled[j];
                shuffled[j] = temp;
            }

            return shuffled;
        }
    }
}
