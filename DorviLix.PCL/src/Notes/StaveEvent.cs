/*
 * These are typed stave events: readers switch on Type and then cast, and KeyChange sets its own
 * Type to Key.
 */
using System;

namespace DorviLix.PCL.Notes
{
	public abstract class StaveEvent
	{
		public StaveEventType Type
		{
			get;
			set;
		}
	}

	public class KeyChange : StaveEvent
	{
		public KeyChange (KeySignature key)
		{
			Type = StaveEventType.Key;
			NewKey = key;
		}

		public KeySignature NewKey
		{
			get;
			set;
		}
	}
}
