using System;
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Data;
using DorviLix.PCL.Core;

namespace DorviLix.PCL.Notes
{
	/// <summary>
	/// Builds and serves the ordered run of clef, key and note events for one game.
	/// </summary>
	public class Stave
	{
		StaveShooterSettings _settings;

		public Stave (StaveShooterSettings settings, int count, bool isPractice=true)
		{
			_settings = settings;

			// Non-practice games grade in three blocks: 10 Basic, 12 Intermediate, then count-22
			// Expert. count below 22 gives a negative count to the last block. The blocks
			// overwrite _settings.Difficulty, which is left at Expert.
			if (isPractice)
			{
				StaveEventList = CreateGameOrder (count);
			}
			else
			{
				_settings.Difficulty = DifficultyLevel.Basic;
				StaveEventList = CreateGameOrder (10);

				_settings.Difficulty = DifficultyLevel.Intermediate;
				StaveEventList.AddRange (CreateGameOrder (12));

				_settings.Difficulty = DifficultyLevel.Expert;
				StaveEventList.AddRange (CreateGameOrder (count-22));
			}


		}

		public Clef ActiveClef
		{
			get;
			set;
		}

		/// <summary>
		/// Order of steps matters: notes are placed, key changes inserted, then keys and
		/// accidentals applied in event order so each note sees the clef and key before it.
		/// </summary>
		public List<StaveEvent> CreateGameOrder(int itemCount)
		{
			List<StaveEvent> staveEvents = new List<StaveEvent> ();
			List<int> notePositionList = CreateListOfShuffledNotePositions (itemCount);

			//Now that we have the shuffled note positionss, we need to add them or the corresponding notes (corresponding to clefs) to the StaveEventList
			AddClefsAndNotesToEventList (staveEvents, notePositionList);

			//Decide when key signatures will change
			//Will depend on game mode - for basic, there will be no key changes.  For master, 7 will be thrown at random.
			if (_settings.Difficulty == DifficultyLevel.Expert)
			{
				List<KeySignature> keySignatures = GetListOfKeySignatures (7);

				// Key changes go after the first clef, then every 6 events; each insert shifts
				// later events, so the spacing counts inserted keys too. The first key goes in
				// however short the list, so the Find below always finds a key.
				int index = staveEvents.IndexOf (staveEvents.Find (x => x.Type == StaveEventType.Clef)) + 1;	//skip clef
				int keyCounter = 0;
				while ((index < (staveEvents.Count - 6) || keyCounter == 0) && keyCounter < keySignatures.Count)
				{
					staveEvents.Insert (index, new KeyChange (keySignatures [keyCounter]));
					index += 6;
					keyCounter++;
				}


			}
			else	//No key signature will be needed - make sure the key signature is set to cMaj
			{
				// Basic and Intermediate always start in C major, so the key lookup below always
				// finds a key.
				staveEvents.Insert(0, new KeyChange(new KeySignature(new Note("C3"), KeyFlavour.Major, false)));
			}


			//Decide where accidentals will show up
			//Will depend on game mode - for basic, there will be no accidentals.
			var ks = (staveEvents.Find (x => x.Type == StaveEventType.Key) as KeyChange).NewKey;
			Random rand = new Random();
			// Counter for notes until the next accidental; it is decremented only on non-Basic
			// levels.
			int noteCount = rand.Next(2, 5);	//Every 2-4 notes will have an accidental, average 1 every 3
			//Currently does not filter out weird notes, like any notes that will be starting off as F or C
			List<Note> eventNotes = staveEvents.Where(x => x.Type == StaveEventType.Note).Select(x => (x as NoteChange).NewNote).ToList();
			// Starts as treble; in practice every list opens with a clef event before any note, so
			// this is overwritten first.
			Clef activeClef = Clef.GetClef (Clefs.Treble);

			foreach (var ev in staveEvents)
			{
				if (ev.Type == StaveEventType.Key)
				{
					ks = (ev as KeyChange).NewKey;
				}

				if (ev.Type == StaveEventType.Clef)
				{
					activeClef = (ev as ClefChange).NewClef;
				}

				if (ev.Type == StaveEventType.Note)
				{
					NoteChange note = (ev as NoteChange);

					//Every note goes through the ApplyKey - that's since we're splitting the note into a string with symbol/letter parsing
					note.NewNote.ApplyKey(ks);

					if (_settings.Difficulty != DifficultyLevel.Basic)
					{
						if (noteCount < 1)
						{
							var min = activeClef.Min();
							var max = activeClef.Max();
							// Accidentals are limited to the active clef's range so the result
							// stays drawable.
							note.NewNote.ApplyRandomAccidental(min, max, rand.Next(0, 500));
							noteCount = rand.Next(2, 5);
						}

						noteCount--;
					}
				}
			}



			return staveEvents;
		}

		/// <summary>
		/// Returns null once all events are consumed; there is no reset.
		/// </summary>
		public StaveEvent NextStaveEvent()
		{
			if (_staveEventIndex >= StaveEventList.Count)
			{
				return null;
			}
			var ret = StaveEventList [_staveEventIndex];
			_staveEventIndex++;
			return ret;
		}

		public int GetEventListLength()
		{
			return StaveEventList.Count;
		}

		/// <summary>
		/// Positions come in shuffled blocks of 13 (0-12, one per stave position), trimmed to
		/// totalPositions.
		/// </summary>
		private List<int> CreateListOfShuffledNotePositions(int totalPositions)
		{
			Random rand = new Random();
			List<int> notePositionList = new List<int>(totalPositions);

			int index = 0;
			while (index < totalPositions)
			{
				//This is the base to start from, there are 13 notes in a standard clef
				List<int> indicesForANote = new List<int>(13);
				for (int j = 0; j < 13; j++)
				{
					indicesForANote.Add (j);
					// index counts positions generated, so the outer loop runs ceil(totalPositions
					// / 13) times.
					index++;
				}

				indicesForANote = Utils<int>.ShuffleList (indicesForANote, rand.Next (0, 1000));

				//Check the last element of len.  Make sure that the first element of indicesForANote is NOT a duplicate of that element
				if (notePositionList.Count > 0)
				{
					// Swapping the first two entries stops the same position repeating across a
					// block boundary.
					if (notePositionList.Last () == indicesForANote.First())
					{
						int temp = indicesForANote [0];
						indicesForANote [0] = indicesForANote [1];
						indicesForANote [1] = temp;
					}
				}

				//Need this check since we're adding 13 at a time
				if (notePositionList.Count + 13 < totalPositions) 
				{
					notePositionList.AddRange (indicesForANote);
				}
				else
				{
					notePositionList.AddRange (indicesForANote.Take (totalPositions-notePositionList.Count));
				}
			}

			return notePositionList;
		}

		private void AddClefsAndNotesToEventList(List<StaveEvent> staveEventList, List<int> listOfNotePositions)
		{
			//If the game mode is Basic, since only 1 clef will be chosen, we don't need to worry about adding clef changes, so we can just add the positionindex to the list.  The GetNoteAtPositionIndex will work here because there's only 1 clef chosen.
			if (_settings.Clefs.Count == 1)
			{
				var clef = Clef.GetClef (_settings.Clefs.First ());
				staveEventList.Add (new ClefChange () { NewClef = clef });
				for (int i = 0; i < listOfNotePositions.Count; i++)
				{
					staveEventList.Add (new NoteChange () { NewNote = clef.GetNoteAtPositionIndex (listOfNotePositions [i]) });
				}
			}
			else //In this case, we use several clefs.  We need to do a little more work to insert the Clef changes at certain points.
			{
				//First, shuffle the chosen clefs in a list:
				List<Clef> clefs = new List<Clef> ();
				foreach (var clefType in Utils<Clefs>.ShuffleList (_settings.Clefs, -1))
				{
					clefs.Add(Clef.GetClef (clefType));
				}

				// Keep track of which clef we're using in the for loop
				int clefIndex = 0;
				// Always set on i == 0 before first use.
				Clef clef = null;

				//Tick up by 1, insert clefs every 5:
				for (int i = 0; i < listOfNotePositions.Count; i++)
				{
					//Every 5 notes, switch the clef or reset it
					if (i % 5 == 0)
					{
						//Starting off by adding the first clef.
						clef = clefs [clefIndex];
						staveEventList.Add (new ClefChange () { NewClef = clef });

						//Switch between all the present clefs
						if (clefIndex == clefs.Count-1)
						{
							clefIndex = 0;
						}
						else
						{
							clefIndex++;
						}
					}

					staveEventList.Add (new NoteChange () { NewNote = clef.GetNoteAtPositionIndex (listOfNotePositions [i]) });
				}
			}
		}

		/// <summary>
		/// Picks count distinct key positions from -6..6 (at most 13) and roots each on C3.
		/// </summary>
		private List<KeySignature> GetListOfKeySignatures(int count)
		{
			List<int> allKeys = new List<int>();
			allKeys.Add(-6);
			allKeys.Add(-5);
			allKeys.Add(-4);
			allKeys.Add(-3);
			allKeys.Add(-2);
			allKeys.Add(-1);
			allKeys.Add(0);
			allKeys.Add(1);
			allKeys.Add(2);
			allKeys.Add(3);
			allKeys.Add(4);
			allKeys.Add(5);
			allKeys.Add(6);
			var chosenKeys = Utils<int>.ShuffleList(allKeys, -1).Take(count).ToList();
			Random rand = new Random();

			List<KeySignature> keys = new List<KeySignature>();

			foreach (var i in chosenKeys)
			{
				Note n = new Note("C3");
				if (i > 0)
				{
					// Each positive step rises a fifth (7 semitones); the root is respelled to a
					// sharp or natural.
					int jumpAmount = 7 * i;
					n.ChangeNoteBySemitones(jumpAmount, Accidental.Flat);

					if (n.ActiveAccidental == Accidental.Flat)
					{
						n.FlipToEnharmonic();
					}
				}
				else if (i < 0)
				{
					// Each negative step rises a fourth (5 semitones); the root is respelled to a
					// flat or natural.
					int jumpAmount = -5 * i;
					n.ChangeNoteBySemitones(jumpAmount, Accidental.Flat);

					if (n.ActiveAccidental == Accidental.Sharp)
					{
						n.FlipToEnharmonic();
					}
				}
				KeyFlavour fl = KeyFlavour.Major;
				// Values 0, 2 and 4 of 0..4 give Minor, so about 3 in 5 keys are minor.
				if (((rand.Next(0, 5))%2) == 0)
				{
					fl = KeyFlavour.Minor;
				}
				keys.Add (new KeySignature(n, fl, i));
			}

			return keys;
		}
			
		private List<StaveEvent> StaveEventList;

		private int _staveEventIndex;
	}
}
