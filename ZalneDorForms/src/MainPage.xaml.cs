/*
 * A menu page that lets the user pick one of two games, choose clefs and a difficulty, and start
 * it in practice or challenge mode. Each clef and difficulty button keeps its on/off state in its
 * own CommandParameter as "y" or "n", which IsToggled reads. gameType records which game's detail
 * panel was opened last, and it decides which settings object the play and how-to-play handlers
 * build. At construction, saved clef letters and the saved difficulty are replayed through the
 * click handlers so the buttons show earlier choices. Starting a game writes the current choices
 * back, fades in a screen blocker and pushes the game page after a half-second timer.
 */
using DorviLix.PCL.Data;
using DorviLix.PCL.Notes;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalneDorForms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Maps each theme role to a colour. Every lookup in this page must use one of the six keys
        /// added in the constructor, or the indexer throws KeyNotFoundException.
        /// </summary>
        Dictionary<ThemeColour, Color> colours;

        /// <summary>
        /// Set by DiffButton_Clicked from a button's position in difficultyButtons, copied into
        /// whichever settings object is built, and saved under STAVE_DIFFICULTY for both games.
        /// </summary>
        DorviLix.PCL.Core.DifficultyLevel currentDifficulty;

        /// <summary>
        /// The order matters: a button's index here (0, 1, 2) is cast directly to the difficulty
        /// level.
        /// </summary>
        List<Button> difficultyButtons;

        /// <summary>
        /// Starts as None. While it is None, the play and how-to-play handlers fill and launch
        /// nothing.
        /// </summary>
        GameType gameType;

        public MainPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);

            //Don't want to use hardcoded strings, but ZalneDor.PCL cannot access Xamarin.Forms assembly to get the resource file
            this.Title = DorviLix.PCL.AppResources.AppResources.APPNAME;

            //Set up gesture detection for the two game types
            var stavesTap = new TapGestureRecognizer();
            // Tapping either game button opens that game's detail panel and sets gameType.
            stavesTap.Tapped += StaveOverlay_Opened;
            ssButton.GestureRecognizers.Add(stavesTap);

            var rhythmsTap = new TapGestureRecognizer();
            rhythmsTap.Tapped += RhythmOverlay_Opened;
            rmButton.GestureRecognizers.Add(rhythmsTap);

            // Must be filled before LoadSettings runs, because the click handlers it replays read
            // these colours.
            colours = new Dictionary<ThemeColour, Color>();
            colours.Add(ThemeColour.Background, Color.FromHex("#FF092C2D"));
            colours.Add(ThemeColour.Correct, Color.FromHex("#FF1EAC8F"));
            colours.Add(ThemeColour.Incorrect, Color.FromHex("#FFE06851"));
            colours.Add(ThemeColour.Highlight, Color.FromHex("#FF00CCCC"));
            colours.Add(ThemeColour.Button, Color.FromHex("#66008080"));
            colours.Add(ThemeColour.Theme, Color.FromHex("#FF008080"));

            // Also needed before LoadSettings, since DiffButton_Clicked uses IndexOf on this list.
            difficultyButtons = new List<Button> {
                ui_diff1,
                ui_diff2,
                ui_diff3 };

            gameType = GameType.None;

        //style the buttons
        ui_clefTreble.BackgroundColor = colours[ThemeColour.Button];
            ui_clefBass.BackgroundColor = colours[ThemeColour.Button];
            ui_clefAlto.BackgroundColor = colours[ThemeColour.Button];
            ui_clefTenor.BackgroundColor = colours[ThemeColour.Button];

            ssButton.BackgroundColor = colours[ThemeColour.Background];
            rmButton.BackgroundColor = colours[ThemeColour.Background];
            gameDetailsView.BackgroundColor = colours[ThemeColour.Background];
            howToPlayButton.BackgroundColor = colours[ThemeColour.Button];

            ui_challengeButton.BackgroundColor = colours[ThemeColour.Button];
            ui_practiceButton.BackgroundColor = colours[ThemeColour.Button];

            // Runs last so that the saved clef and difficulty highlights override the default
            // button colours set above.
            LoadSettings();
        }

        ISettings AppSettings
        {
            // Fetched from CrossSettings.Current on every access instead of being cached.
            get { return CrossSettings.Current; }
        }
    
        /// <summary>
        /// Navigates to the Rhythm Match page
        /// </summary>
        /// <param name="settings">Rhythm Match XF game settings</param>
        private async void TransitionRhythm(RhythmMatchSettings settings)
        {
            // Page animation is off (false) because the screen blocker fade already serves as the
            // transition.
            await Navigation.PushAsync(new RhythmMatchXF(settings), false);
        }

        /// <summary>
        /// Navigates to the Stave Shooter page
        /// </summary>
        /// <param name="settings">Stave Shooter XF game settings</param>
        private async void TransitionStave(StaveShooterSettings settings)
        {
            await Navigation.PushAsync(new StaveShooterXF(settings), false);
        }

        private void UpdatePlayButtons()
        {

            // Practice and challenge are enabled only when at least one clef is on, so a Stave
            // Shooter game is never started with no clefs.
            if (IsToggled(ui_clefTreble) || IsToggled(ui_clefBass) || IsToggled(ui_clefAlto) || IsToggled(ui_clefTenor))
            {
                ui_practiceButton.BackgroundColor = colours[ThemeColour.Theme];
                ui_practiceButton.IsEnabled = true;

                ui_challengeButton.BackgroundColor = colours[ThemeColour.Theme];
                ui_challengeButton.IsEnabled = true;

            }
            else
            {
                ui_practiceButton.IsEnabled = false;
                ui_practiceButton.BackgroundColor = colours[ThemeColour.Button];

                ui_challengeButton.IsEnabled = false;
                ui_challengeButton.BackgroundColor = colours[ThemeColour.Button];
            }
        }

        private bool IsToggled(Button b)
        {
            // A case-insensitive match with "y" means on. Any other text, including "n", means
            // off.
            if (b.CommandParameter.ToString().ToLower() == "y")
                return true;
            else
                return false;

        }

        /// <summary>
        /// Clefs are stored as letters: T treble, B bass, A alto, N tenor. ClefButton_Clicked flips
        /// state, so each saved letter toggles that clef once. For example, "TA" switches treble
        /// and alto from off to on.
        /// </summary>
        private void LoadSettings()
        {
            //load stave shooter clef toggles
            string clefSettings = AppSettings.GetValueOrDefault(KEYS.STAVE_CLEFS, "");

            if (clefSettings.Contains("T"))
                ClefButton_Clicked(ui_clefTreble, null);
            if (clefSettings.Contains("B"))
                ClefButton_Clicked(ui_clefBass, null);
            if (clefSettings.Contains("A"))
                ClefButton_Clicked(ui_clefAlto, null);
            if (clefSettings.Contains("N"))
                ClefButton_Clicked(ui_clefTenor, null);

            // Defaults to 0 when nothing is saved. If the stored number matches none of the three
            // levels, no difficulty button is highlighted, but currentDifficulty still keeps the
            // cast value.
            currentDifficulty = (DorviLix.PCL.Core.DifficultyLevel)AppSettings.GetValueOrDefault(KEYS.STAVE_DIFFICULTY, 0);

            if (currentDifficulty == DorviLix.PCL.Core.DifficultyLevel.Basic)
                DiffButton_Clicked(ui_diff1, null);
            else if (currentDifficulty == DorviLix.PCL.Core.DifficultyLevel.Intermediate)
                DiffButton_Clicked(ui_diff2, null);
            else if (currentDifficulty == DorviLix.PCL.Core.DifficultyLevel.Expert)
                DiffButton_Clicked(ui_diff3, null);

        }

        /// <summary>
        /// Builds practice-mode settings with fixed values of 2 bars and 3 lives.
        /// ChallengeButton_Clicked turns on challenge mode afterwards.
        /// </summary>
        private RhythmMatchSettings InitialiseRhythmMatchSettings()
        {
            RhythmMatchSettings settings = new RhythmMatchSettings();
            settings.Bars = 2;

            settings.Lives = 3;

            settings.IsChallengeMode = false;

            settings.Difficulty = currentDifficulty;

            // Uses the same STAVE_DIFFICULTY key as Stave Shooter, so both games share one saved
            // difficulty.
            AppSettings.AddOrUpdateValue(KEYS.STAVE_DIFFICULTY, (int)currentDifficulty);

            return settings;

        }

        /// <summary>
        /// Collects the toggled clefs into the settings and saves them in the same letter code that
        /// LoadSettings reads back.
        /// </summary>
        private StaveShooterSettings InitialiseStaveShooterSettings()
        {
            StaveShooterSettings settings = new StaveShooterSettings() {
            
            
            
                Difficulty = currentDifficulty, IsChallengeMode = false, Lives = 3 };

            // Letters are added in the order T, B, A, N. For example, treble plus tenor gives
            // "TN".
            string clefSettings = "";

            //add clefs to list and save settings
            if (IsToggled(ui_clefTreble))
            { settings.Clefs.Add(Clefs.Treble); clefSettings += "T"; }
            if (IsToggled(ui_clefBass))
            { settings.Clefs.Add(Clefs.Bass); clefSettings += "B"; }
            if (IsToggled(ui_clefAlto))
            { settings.Clefs.Add(Clefs.Alto); clefSettings += "A"; }
            if (IsToggled(ui_clefTenor))
            { settings.Clefs.Add(Clefs.Tenor); clefSettings += "N"; }

            AppSettings.AddOrUpdateValue(KEYS.STAVE_DIFFICULTY, (int)currentDifficulty);
            AppSettings.AddOrUpdateValue(KEYS.STAVE_CLEFS, clefSettings);

            return settings;
        }

        #region UI Event/EventHandlers

        protected override void OnAppearing()
        {
            // Disable screen blocker
            base.OnAppearing();
            // Hides the blocker again when the page is shown, for example after returning from a
            // game, so the menu can be used.
            screenblocker.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            // Disable screen blocker
            base.OnDisappearing();
            // Also hidden when leaving, so the blocker is not still up when the page comes back.
            screenblocker.IsVisible = false;
        }

        /// <summary>
        /// Flips one clef button between on and off and recolours it. UpdatePlayButtons then
        /// re-checks whether play is allowed.
        /// </summary>
        private void ClefButton_Clicked(object sender, EventArgs e)
        {
            Button b = (sender as Button);

            if (IsToggled(b))
            {
                b.CommandParameter = "n";
                b.BackgroundColor = colours[ThemeColour.Button];
            }

            else
            {
                b.CommandParameter = "y";
                b.BackgroundColor = colours[ThemeColour.Highlight];
            }

            UpdatePlayButtons();
        }

        /// <summary>
        /// Fades a blocker over the menu, then launches the selected game with challenge mode
        /// turned on.
        /// </summary>
        private  async void ChallengeButton_Clicked(object sender, EventArgs e)
        {
            //Prepare for page transition animation
            screenblocker.Opacity = 0;
            screenblocker.IsVisible = true;

            //start the screenblocker fade
            await screenblocker.FadeTo(1, 250);

            // The callback runs once because it returns false. If gameType is None, neither branch
            // runs.
            Device.StartTimer(System.TimeSpan.FromSeconds(0.5), () =>
            {

                if (gameType == GameType.Stave)
                {
                    // The shared initialiser saves the settings and returns practice mode, which
                    // is then overridden here.
                    StaveShooterSettings settings = InitialiseStaveShooterSettings();
                    settings.IsChallengeMode = true;
                    TransitionStave(settings);
                }
                else if (gameType == GameType.Rhythm)
                {
                    RhythmMatchSettings settings = InitialiseRhythmMatchSettings();
                    settings.IsChallengeMode = true;
                    TransitionRhythm(settings);
                }

                return false; // false stops the timer
            });
        }

        /// <summary>
        /// Handles selection of difficulty level. Enables correct button and disables the others.
        /// </summary>
        private void DiffButton_Clicked(object sender, EventArgs e)
        {
            // Works like a radio group: the sender is turned on and every other difficulty button
            // is turned off.
            Button b = (sender as Button);

            b.CommandParameter = "y";
            b.BackgroundColor = colours[ThemeColour.Highlight];

            // The level comes from the button's index. For example, ui_diff2 is index 1 and
            // becomes the level whose value is 1.
            currentDifficulty = (DorviLix.PCL.Core.DifficultyLevel)difficultyButtons.IndexOf(b);
            
            // Excludes the sender by reference, so only the other two buttons are cleared.
            foreach(Button x in difficultyButtons.Where(x => x != sender))
            {
                x.CommandParameter = "n";
                x.BackgroundColor = colours[ThemeColour.Button];
            }
        }

        private async void HowToPlay_Clicked(object sender, EventArgs e)
        {


            // Fills the how-to-play panel with the three rules texts and three level texts for the
            // selected game. Only the panel fade is awaited.
            if (gameType == GameType.Stave)
            {
                htpText1.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_HTP1;
                htpText2.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_HTP2;
                htpText3.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_HTP3;
                htpLvlText1.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_HTPDIFF1;
                htpLvlText2.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_HTPDIFF2;
                htpLvlText3.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_HTPDIFF3;


            }
            else if (gameType == GameType.Rhythm)
            {
                htpText1.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_HTP1;
                htpText2.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_HTP2;
                htpText3.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_HTP3;
                htpLvlText1.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_HTPDIFF1;
                htpLvlText2.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_HTPDIFF2;
                htpLvlText3.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_HTPDIFF3;
            }

            ui_closebutton.Opacity = 0;
            ui_closebutton.IsVisible = true;

            ui_howtoplaypanel.Opacity = 0;
            ui_howtoplaypanel.IsVisible = true;

            await ui_howtoplaypanel.FadeTo(1, 250);

            // Not awaited, so the method returns while the close button is still fading in.
            ui_closebutton.FadeTo(1, 250);

        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            // Not awaited, so it runs alongside the 100 ms panel fade. Both controls are hidden
            // only after the panel fade finishes.
            ui_closebutton.FadeTo(0, 250);
            await ui_howtoplaypanel.FadeTo(0, 100);

            ui_closebutton.IsVisible = false;
            ui_howtoplaypanel.IsVisible = false;
        }

        /// <summary>
        /// Same blocker and timer sequence as ChallengeButton_Clicked, but uses the practice-mode
        /// defaults from the initialisers.
        /// </summary>
        private async void PracticeButton_Clicked(object sender, EventArgs e)
        {
            //Prepare for page transition animation
            screenblocker.Opacity = 0;
            screenblocker.IsVisible = true;

            //start the screenblocker fade
            await screenblocker.FadeTo(1, 250);

            Device.StartTimer(System.TimeSpan.FromSeconds(0.5), () =>
            {

                if (gameType == GameType.Stave)
                {
                    TransitionStave(InitialiseStaveShooterSettings());
                }
                else if (gameType == GameType.Rhythm)
                {
                    TransitionRhythm(InitialiseRhythmMatchSettings());
                }

                return false; // false stops the timer
            });

        }

        /// <summary>
        /// Selects Rhythm Match and shows its details. The clef grid is hidden and both play
        /// buttons are enabled unconditionally, because this game's settings use no clefs.
        /// </summary>
        private void RhythmOverlay_Opened(object sender, EventArgs e)
        {
            //Select the rhythm game and show its details
            gameType = GameType.Rhythm;

            // The panel starts transparent and 10 units lower. It then slides up and fades in
            // together over 250 ms, since neither animation is awaited.
            detailStack.Opacity = 0;
            detailStack.TranslationY = 10;
            detailStack.IsVisible = true;

            //animate the value changes
            detailStack.TranslateTo(0, 0, 250);
            detailStack.FadeTo(1, 250);
            
            gameDetailsView.BackgroundColor = colours[ThemeColour.Button];
            ssButton.BackgroundColor = colours[ThemeColour.Background];
            // Highlights the rhythm button and resets the stave button, so only the selected game
            // looks active.
            rmButton.BackgroundColor = colours[ThemeColour.Button];

            selectprompt.IsVisible = false;
            gameDetailsView.IsVisible = true;

            descriptionTxb.Text = DorviLix.PCL.AppResources.AppResources.MENU_RHYTHMMATCH_SHORTDESC;

            clefSelectGrid.IsVisible = false;


            ui_practiceButton.BackgroundColor = colours[ThemeColour.Theme];
            ui_practiceButton.IsEnabled = true;

            ui_challengeButton.BackgroundColor = colours[ThemeColour.Theme];
            ui_challengeButton.IsEnabled = true;
        }

        private void Settings_Clicked(object sender, EventArgs e)
        {

        }

        private void About_Clicked(object sender, EventArgs e)
        {

        }

        private void Sound_Toggled(object sender, ToggledEventArgs e)
        {

        }

        /// <summary>
        /// GameDetails panel handler for Stave Shooter button click
        /// </summary>
        private void StaveOverlay_Opened(object sender, EventArgs e)
        {

            //Allow access to stave settings is user clicks the link
            gameType = GameType.Stave;

            // Same entrance animation as the rhythm panel: it slides up 10 units and fades in, and
            // the two animations run concurrently.
            detailStack.Opacity = 0;
            detailStack.TranslationY = 10;
            detailStack.IsVisible = true;

            //animate the value changes
            detailStack.TranslateTo(0, 0, 250);
            detailStack.FadeTo(1, 250);

            gameDetailsView.BackgroundColor = colours[ThemeColour.Button];
            // Highlights the stave button and resets the rhythm button.
            ssButton.BackgroundColor = colours[ThemeColour.Button];
            rmButton.BackgroundColor = colours[ThemeColour.Background];

            selectprompt.IsVisible = false;
            gameDetailsView.IsVisible = true;

            descriptionTxb.Text = DorviLix.PCL.AppResources.AppResources.MENU_STAVESHOOTER_SHORTDESC;

            // The clef choices apply only to Stave Shooter, so the grid is shown here.
            clefSelectGrid.IsVisible = true;

            // Unlike the rhythm panel, play stays disabled until a clef is on. Clef state kept
            // from earlier visits counts.
            UpdatePlayButtons();
        }
        #endregion

    }
}
