/*
 * Runs the rhythm-matching game page: a RhythmMatchBase object holds the game rules and raises
 * events that this page turns into label text, button colours, view states and sound. Taps on the
 * four phrase buttons go back to the game through InputPhrase, and the game answers with feedback,
 * score, lives and new phrases. In challenge mode, the first time a phrase's audio stops, two bars
 * slide toward each other and the phrase timer starts; when the timer expires, TimerExpired is
 * called unless the user has answered. The timeToken counter and the killGame flag decide which
 * pending timers may still act.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviLix.PCL.Core;
using DorviLix.PCL.Data;
using DorviLix.PCL.Games;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Settings.Abstractions;
using Plugin.Settings;


namespace ZalneDorForms
{
	
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RhythmMatchXF : ContentPage, IRhythmMatch
	{

		/// <summary>
		/// Length in milliseconds of the current phrase, set with the phrase timer so the sliding
		/// bars and the timer take the same time.
		/// </summary>
		int animationDuration;
		IAudioUtility audioUtility;
		Dictionary<ThemeColour, Color> colours;
		/// <summary>
		/// Set again after each feedback so that only the first stop of a phrase's audio starts the
		/// bars and the timer; replays do not restart them.
		/// </summary>
		bool firstPlayback = true;
		bool inputEnabled;

		/// <summary>
		/// Buttons keyed "1" to "4" in screen order; PhrasesChanged fills them by index and
		/// feedback finds them by their text.
		/// </summary>
		Dictionary<string, Button> inputs;
		bool isSoundEnabled;
		bool killGame;
		ThreadTimer phraseTimer;
		/// <summary>
		/// Tracks whether audioUtility is playing, so the audio button toggles and StopAudio calls
		/// Stop only when needed.
		/// </summary>
		bool playing;
		/// <summary>
		/// Pixel offsets for the two animated bars, computed by InitialiseTransformSizes from the
		/// page or bar width.
		/// </summary>
		int translationDestinationLeft, translationDestinationRight;
		int translationOriginLeft, translationOriginRight;

		/// <summary>
		/// Set only in the iOS branch of InitialiseTransformSizes, so other platforms recompute the
		/// offsets on every start.
		/// </summary>
		bool initialisedSizes = false;
		RhythmMatchBase rhythmmatch;
		RhythmMatchSettings settings;
		ISoundEffectAudioService soundEffects;
		bool soundEnabled;
		int ssHighscore;
		/// <summary>
		/// Progress symbols: a negative entry shows CHAR_INCORRECT, a positive one CHAR_CORRECT and
		/// zero CHAR_BLANK.
		/// </summary>
		const string CHAR_CORRECT = "B";
		const string CHAR_INCORRECT = "A";
		const string CHAR_BLANK = "C";

		/// <summary>
		/// Each new phrase timer takes the current value, and each input raises it;
		/// Timer_TimerElapsed compares the two.
		/// </summary>
		int timeToken;
		TimeSpan zeroTime = TimeSpan.FromSeconds(0);

		/// <summary>
		/// Builds only the XAML controls; settings, audio services and the game object stay unset.
		/// </summary>
		[Obsolete]
		public RhythmMatchXF()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Order matters here: colours must exist before the button loop and SetSound, and
		/// soundEffects must exist before InitialiseGame passes it to the game. If _settings is not
		/// a RhythmMatchSettings, settings becomes null, and InitialiseGame then reads it.
		/// </summary>
		public RhythmMatchXF(Object _settings)
		{
			Title = "RHYTHM MATCH";
			InitializeComponent();

			ui_rhythm1.Effects.Add(Effect.Resolve("EnsembleXamarin.NoPaddingEffect"));
			ui_rhythm2.Effects.Add(Effect.Resolve("EnsembleXamarin.NoPaddingEffect"));
			ui_rhythm3.Effects.Add(Effect.Resolve("EnsembleXamarin.NoPaddingEffect"));
			ui_rhythm4.Effects.Add(Effect.Resolve("EnsembleXamarin.NoPaddingEffect"));


			inputs = new Dictionary<string, Button>
			{
				{"1",ui_rhythm1 },
				{"2",ui_rhythm2 },
				{"3",ui_rhythm3 },
				{"4",ui_rhythm4 },
			};
			ViewStateChanged(ViewStates.Pregame);

			colours = new Dictionary<ThemeColour, Color>
			{
                {ThemeColour.Background,Color.FromHex("#FF092C2D") },
                {ThemeColour.Correct,Color.FromHex("#FF1EAC8F") },
                {ThemeColour.Incorrect, Color.FromHex("#FFE06851") },
                {ThemeColour.Highlight,Color.FromHex("#FF00CCCC") },
                {ThemeColour.Button, Color.FromHex("#66008080") }

			};
			foreach (KeyValuePair<string, Button> kvp in inputs)
			{
				// FeedbackTimerElapsed restores this same colour after each answer.
				kvp.Value.BackgroundColor = colours[ThemeColour.Button];
				kvp.Value.TextColor = Color.FromHex("#FFFFFFFF");
			}

			anim_left.Scale = 1;
			anim_right.Scale = 1;

			settings = _settings as RhythmMatchSettings;

			audioUtility = DependencyService.Get<IAudioUtility>();
			audioUtility.Initialise();
			// When the player reports Loaded, AudioUtility_Loaded starts playback.
			audioUtility.Loaded += AudioUtility_Loaded;
			audioUtility.PlaybackFinished += AudioUtility_PlaybackFinished;
			soundEffects = DependencyService.Get<ISoundEffectAudioService>();
			soundEffects.Initialise();

			// The game object has to exist before SetSound below, which passes the stored sound
			// choice on to it.
			InitialiseGame(settings);

			// The sound-effects setting persists under KEYS.SOUND_KEY and starts as off when
			// nothing is stored.
			isSoundEnabled = AppSettings.GetValueOrDefault(KEYS.SOUND_KEY, false);
			SetSound(isSoundEnabled);
		}

		private static Plugin.Settings.Abstractions.ISettings AppSettings
		{ get { return CrossSettings.Current; } }
		public void AudioTriggered(EnsembleSoundEffect soundToPlay)
		{
			soundEffects.PlaySound(soundToPlay);

		}

		/// <summary>
		/// Sends one correct phrase and one phrase to mark wrong to StartFeedback. First() throws
		/// InvalidOperationException if no pair is correct. If no pair is incorrect, the correct
		/// phrase is used twice, which StartFeedback treats as a right answer: pairs ("x", correct)
		/// and ("y", incorrect) give "x" and "y", but a single ("x", correct) gives "x" and "x".
		/// </summary>
		public void InputFeedbackTriggered(List<RhythmInputPair> inputStatePairs)
		{
			inputEnabled = false;
			string correct = inputStatePairs.Where(x => x.IsCorrect).First().Phrase;


			List<RhythmInputPair> incorrect = inputStatePairs.Where(x => !x.IsCorrect).ToList();

			string missedEntry;
			if(incorrect.Count < 1)
			{
				missedEntry = correct;
			}
			else
			{
				missedEntry = incorrect.First().Phrase;
			}

			StartFeedback(correct, missedEntry);


		}


		public void LivesChanged(int currentLives)
		{
			ui_lives.Text = currentLives.ToString();
		}

		/// <summary>
		/// Needs at least four phrases, in button order 1 to 4. Bars still moving from the last
		/// phrase are stopped, and the audio player is reloaded for the new phrase.
		/// </summary>
		public void PhrasesChanged(List<string> newPhrases)
		{
			anim_left.CancelAnimations();
			anim_right.CancelAnimations();
			ui_rhythm1.Text = newPhrases[0];
			ui_rhythm2.Text = newPhrases[1];
			ui_rhythm3.Text = newPhrases[2];
			ui_rhythm4.Text = newPhrases[3];
			audioUtility.LoadPlayer();
		}

		/// <summary>
		/// Seconds become whole milliseconds, truncated: 2.5 gives 2500 and 1.2345 gives 1234. The
		/// old timer is stopped and replaced. The new one is not started here; StopAudio starts it
		/// in challenge mode.
		/// </summary>
		public void PhraseTimeChanged(double newTimeInSeconds)
		{
			int intTime = (int)(newTimeInSeconds * 1000);
			phraseTimer?.Stop();
			phraseTimer = null;
			phraseTimer = new ThreadTimer(intTime, "", timeToken);
			phraseTimer.TimerElapsed += Timer_TimerElapsed;
			animationDuration = intTime;
		}
		/// <summary>
		/// Example: progress [1, -1, 0] shows CHAR_CORRECT, CHAR_INCORRECT and CHAR_BLANK, joined
		/// by single spaces.
		/// </summary>
		public void PracticeProgressChanged(List<int> progress)
		{
			List<string> progressCharList = new List<string>(progress.Count);

			foreach (int num in progress)
			{
				if (num < 0)
					progressCharList.Add(CHAR_INCORRECT);
				else if (num > 0)
					progressCharList.Add(CHAR_CORRECT);
				else if (num == 0)
					progressCharList.Add(CHAR_BLANK);
			}

			ui_progresstext.Text = string.Join(" ", progressCharList);
		}

		public void ScoreChanged(int currentScore)
		{
			ui_score.Text = currentScore.ToString();
		}

		public void ViewStateChanged(ViewStates viewState)
		{

			switch (viewState)
			{
				case ViewStates.Pregame:
					screencover.IsVisible = true;
					startButton.IsVisible = true;
					ui_countdowntext.IsVisible = false;
					ui_postgame.IsVisible = false;
					soundButton.IsVisible = true;


					break;
				case ViewStates.Countdown:
					screencover.IsVisible = true;
					startButton.IsVisible = false;
					ui_countdowntext.IsVisible = true;
					ui_postgame.IsVisible = false;
					soundButton.IsVisible = false;


					// The timer ticks once a second: ticks 2 and 1 show the number with the low
					// sound, 0 shows "GO" with the high sound, and -1 resumes the game and enables
					// input. From the first "3" until the game resumes is about four seconds. The
					// lambda returns true to keep ticking and false to stop.
					int countdownTick = 3;
					ui_countdowntext.Text = "3";
					AudioTriggered(EnsembleSoundEffect.CountdownLow);
					Device.StartTimer(TimeSpan.FromSeconds(1), () =>
					{
						if (killGame)
							return false;
						countdownTick--;
						Device.BeginInvokeOnMainThread(() =>
					   {
						   if (countdownTick == 0)
						   {
							   AudioTriggered(EnsembleSoundEffect.CountdownHigh);
							   ui_countdowntext.Text = "GO";
						   }
						   else if (countdownTick > 0)
						   {
							   AudioTriggered(EnsembleSoundEffect.CountdownLow);
							   ui_countdowntext.Text = countdownTick.ToString();
						   }

					   });

						if (countdownTick == -1)
						{
							rhythmmatch.Continue();
							inputEnabled = true;
							return false;
						}
						return true;
					});

					break;

				case ViewStates.GameDefault:
					screencover.IsVisible = false;
					startButton.IsVisible = false;
					ui_countdowntext.IsVisible = false;
					soundButton.IsVisible = false;
					ui_postgame.IsVisible = false;
					break;

				case ViewStates.GameChallenge:
					screencover.IsVisible = false;
					startButton.IsVisible = false;
					ui_countdowntext.IsVisible = false;
					soundButton.IsVisible = false;
					ui_postgame.IsVisible = false;

					break;

                case ViewStates.Postgame:

                    // Practice mode adds "correct of total" and a message based only on the
                    // correct count: 0–1, 2–4, 5–8, or 9 and more. For example, 6 correct shows
                    // the "Great job" line, whatever the total.
                    ui_finalscore.Text = String.Format("FINAL SCORE: {0}", rhythmmatch.GetFinalScore());


                    if (!settings.IsChallengeMode)
                    {
                        ui_scorefraction.IsVisible = true;
                        ui_scoremessage.IsVisible = true;
                        List<int> list = rhythmmatch.GetProgressNoteList();
                        int correct = list.Where(x => x > 0).Count();

                        ui_scorefraction.Text = String.Format("You got {0} of {1} correct.", correct, list.Count);

                        string message = "";

                        if (correct < 2)
                        {
                            message = "Keep practicing!";
                        }
                        else if (correct < 5)
                        {
                            message = "Not bad, but try get a higher score next round!";
                        }
                        else if (correct < 9)
                        {
                            message = "Great job! You're close to getting 100%!";
                        }
                        else
                        {
                            message = "Perfect score!";
                        }

                        ui_scoremessage.Text = message;
                       
                    }
                    else
                    { 
                        ui_scorefraction.IsVisible = false;
                        ui_scoremessage.IsVisible = false;
                    }

                   

					// Opacity starts at 0 so the results panel fades in over 250 ms after it
					// becomes visible.
					ui_postgame.Opacity = 0;

					screencover.IsVisible = false;
					startButton.IsVisible = false;
					soundButton.IsVisible = false;
					ui_countdowntext.IsVisible = false;

					ui_postgame.IsVisible = true;

					ui_postgame.FadeTo(1, 250);

					break;
			}
		}


		

		/// <summary>
		/// Disposes the game and removes this page from the navigation stack, so the page cannot be
		/// used again afterwards.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Setting killGame first makes the countdown and feedback timers that are still
			// pending stop at their next tick, and a phrase timer that fires later is ignored.
			killGame = true;
			soundEffects.Kill();
			// The handlers are detached so a later game's playback does not reach this page.
			audioUtility.Loaded -= AudioUtility_Loaded;
			audioUtility.PlaybackFinished -= AudioUtility_PlaybackFinished;
			audioUtility.Kill();
			rhythmmatch.Dispose();
			Navigation.RemovePage(this);

		}

		private void AudioControl_Clicked(object sender, EventArgs e)
		{
			if (playing)
			{
				StopAudio();
			}
			else
			{
				StartAudio();
			}
		}

		void AudioUtility_Loaded()
		{
			StartAudio();
		}

		/// <summary>
		/// playing is cleared first so StopAudio does not stop a player that has already finished;
		/// StopAudio still starts the challenge bars and timer.
		/// </summary>
		void AudioUtility_PlaybackFinished()
		{
			playing = false;
			StopAudio();
		}

		/// <summary>
		/// Callback for the one-shot feedback timer; it returns false so it runs once. It resets
		/// all button colours, resumes the game, and re-arms firstPlayback for the next phrase.
		/// </summary>
		bool FeedbackTimerElapsed()
		{

			if (killGame)
				return false;

			Device.BeginInvokeOnMainThread(() =>
			{
				foreach (Button b in inputs.Values)
				{
					b.BackgroundColor = colours[ThemeColour.Button];
				}
			});
			rhythmmatch.Continue();
			firstPlayback = true;
			inputEnabled = true;
			return false;
		}

		/// <summary>
		/// Returns the first button whose text equals the phrase, or null. StartFeedback uses the
		/// result directly, so every phrase it passes must be on a button.
		/// </summary>
		Button GetButtonWithMatchingPhrase(string phrase)
		{
			foreach (KeyValuePair<string, Button> kvp in inputs)
			{
				if (kvp.Value.Text == phrase)
				{
					return kvp.Value;
				}
			}

			return null;

		}

		/// <summary>
		/// Subscribes the page to every game event before the game is used. Challenge mode shows
		/// the bar and lives; practice mode shows the progress text. The game's sound is switched
		/// on here, and the constructor then applies the stored setting.
		/// </summary>
		void InitialiseGame(RhythmMatchSettings ssettings)
		{
			settings = ssettings;

			IRhythmAudioService raudio = DependencyService.Get<IRhythmAudioService>();

			rhythmmatch = new RhythmMatchBase(soundEffects, raudio);
			rhythmmatch.AudioTriggered += AudioTriggered;
			rhythmmatch.InputFeedbackTriggered += InputFeedbackTriggered;
			rhythmmatch.LivesChanged += LivesChanged;
			rhythmmatch.PhraseTimeChanged += PhraseTimeChanged;
			rhythmmatch.ScoreChanged += ScoreChanged;
			rhythmmatch.PhrasesChanged += PhrasesChanged;
			rhythmmatch.ViewStateChanged += ViewStateChanged;
			rhythmmatch.PracticeProgressChanged += PracticeProgressChanged;

			if (settings.IsChallengeMode)
			{
				ui_animbar.IsVisible = true;
				ui_progresstext.IsVisible = false;
				ui_livesbox.IsVisible = true;
			}
			else
			{
				ui_animbar.IsVisible = false;
				ui_progresstext.IsVisible = true;
				ui_livesbox.IsVisible = false;
			}

			timeToken = 0;
			rhythmmatch.SetSound(true);


		}

		/// <summary>
		/// The pressed button's text is the phrase sent to the game.
		/// </summary>
		void Input_Clicked(object sender, EventArgs e)
		{
			string str = (sender as Button).Text;

			NoteProcessedHandler(str);
		}

		void NoteProcessedHandler(string str)
		{
			// In challenge mode the phrase timer is stopped before the game judges the input, so
			// expiry cannot follow an answer.
			if (settings.IsChallengeMode)
				phraseTimer.Stop();


			rhythmmatch.InputPhrase(str);
			timeToken++;
		}

		void Quit_Clicked(object sender, EventArgs e)
		{
			Navigation.PopAsync();
		}

		/// <summary>
		/// Restarts on the same game object with the same settings.
		/// </summary>
		void Replay_Clicked(object sender, EventArgs e)
		{
			rhythmmatch.StartGame(settings);
		}

		/// <summary>
		/// Stores the choice in the app settings and in the button's CommandParameter, "y" or "n",
		/// which SoundToggle_Clicked reads to flip it.
		/// </summary>
		void SetSound(bool isOn)
		{
			if (isOn)
			{
				soundButton.Text = "Sound is ON";
				soundButton.BackgroundColor = colours[ThemeColour.Highlight];

				rhythmmatch?.SetSound(true);

				AppSettings.AddOrUpdateValue(KEYS.SOUND_KEY, true);
				isSoundEnabled = true;
				soundButton.CommandParameter = "y";
			}
			else
			{
				soundButton.Text = "Sound is OFF";
				soundButton.BackgroundColor = colours[ThemeColour.Button];
				AppSettings.AddOrUpdateValue(KEYS.SOUND_KEY, false);
				rhythmmatch?.SetSound(false);
				isSoundEnabled = false;
				soundButton.CommandParameter = "n";
			}
		}

		void SoundToggle_Clicked(object sender, EventArgs e)
		{
			if (soundButton.CommandParameter.ToString().ToLower() == "y")
			{
				SetSound(false);
			}
			else
			{
				SetSound(true);
			}



		}

		private void StartAudio()
		{
			ui_audiocontrol.Text = "PLAYING";
			audioUtility.Start();
			ui_audiocontrol.BackgroundColor = colours[ThemeColour.Highlight];
			playing = true;

		}

		/// <summary>
		/// A right answer pauses 0.5 s with only its button green. Otherwise the pause is 1.5 s:
		/// the chosen button turns red when there is one, and the correct button turns green.
		/// FeedbackTimerElapsed then resumes the game.
		/// </summary>
		void StartFeedback(string correctPhrase, string userPhrase)
		{

			if (killGame)
				return;
			anim_left.CancelAnimations();
			anim_right.CancelAnimations();
			ui_animbar.FadeTo(0, 250);

			inputEnabled = false;

			TimeSpan start;
			if (userPhrase != null && correctPhrase == userPhrase)
			{
				start = TimeSpan.FromSeconds(0.5);
				GetButtonWithMatchingPhrase(correctPhrase).BackgroundColor = colours[ThemeColour.Correct];
			}
			else
			{
				start = TimeSpan.FromSeconds(1.5);
				if (userPhrase != null)
				{
					GetButtonWithMatchingPhrase(userPhrase).BackgroundColor = colours[ThemeColour.Incorrect];
				}
				GetButtonWithMatchingPhrase(correctPhrase).BackgroundColor = colours[ThemeColour.Correct];

			}
			Device.StartTimer(start, FeedbackTimerElapsed);
		}

		/// <summary>
		/// Offsets are computed after the game starts, from the page's current width.
		/// </summary>
		void StartGame_Click(object sender, EventArgs eArgs)
		{
			rhythmmatch.StartGame(settings);

			if (!initialisedSizes)
			{
				InitialiseTransformSizes();
			}
		}

		/// <summary>
		/// In challenge mode, the first stop of each phrase places the bars at their origins and
		/// slides them to their destinations over animationDuration, the same length as the phrase
		/// timer started below. The bars therefore meet as time runs out.
		/// </summary>
		private void StopAudio()
		{
			if (playing)
			{
				audioUtility.Stop();
			}
			playing = false;
			ui_audiocontrol.Text = "PLAY";
			ui_audiocontrol.BackgroundColor = colours[ThemeColour.Button];

			if (firstPlayback && settings.IsChallengeMode)
			{
				firstPlayback = false;
				anim_left.AnchorX = 0;
				anim_right.AnchorY = 0;

				anim_left.TranslationX = translationOriginLeft;
				anim_right.TranslationX = translationOriginRight;


				anim_left.TranslateTo(translationDestinationLeft, 0, (uint)animationDuration);
				anim_right.TranslateTo(translationDestinationRight, 0, (uint)animationDuration);

				ui_animbar.FadeTo(1, 250);

				phraseTimer?.Start();
			}
		}

		/// <summary>
		/// Example, not iOS: a page 400 wide gives origins -160 and 160 and destinations 20 and
		/// -20. On iOS a bar 200 wide gives origins -60 and 60 and destinations 100 and -100.
		/// </summary>
		private void InitialiseTransformSizes()
		{
			translationOriginLeft = (int)((-Width / 2) + 40);
			translationOriginRight = (int)((Width / 2) - 40);
			translationDestinationLeft = 20;
			translationDestinationRight = -20;

			if (Device.RuntimePlatform == Device.iOS)
			{
				anim_left.Scale = 1;
				anim_right.Scale = 1;
				translationOriginLeft = (int)(40 - (anim_left.Width / 2));
				translationOriginRight = (int)((anim_left.Width / 2) - 40);
				translationDestinationLeft = (int)(anim_left.Width / 2 + 0);
				translationDestinationRight = (int)-(anim_left.Width / 2) - 0;
				initialisedSizes = true;
			}

		}

		void Timer_TimerElapsed(string s, int i)
		{
			// Stale timers, and any timer after the page has gone, are dropped here. Only the timer
			// created for the phrase still on screen may report expiry.
			if (killGame || i != timeToken)
				return;

			phraseTimer?.Stop();
			// The timer is stopped before the game is told, so it reports expiry only once.
			rhythmmatch.TimerExpired();
		}
	}

	
}
