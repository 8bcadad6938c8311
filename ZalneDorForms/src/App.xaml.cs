using Xamarin.Forms;

namespace ZalneDorForms
{
	public partial class App : Application
	{
		public App ()
		{
			// Loads the shared colours from App.xaml; must run before MainPage is built.
			InitializeComponent ();

			MainPage = new NavigationPage(new MainPage());
		}

		protected override void OnStart ()
		{
			// Handle when your app starts
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}
	}
}
