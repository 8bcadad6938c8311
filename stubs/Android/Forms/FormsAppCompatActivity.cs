// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a
// Xamarin.Forms app, doing the renderer's part of showing pages and of navigation.
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// Layout resource of the tab bar; the plain renderer draws none.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// Layout resource of the toolbar; the plain renderer draws none.
        /// </summary>
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Shows the app's main page, laid out at a landscape phone's size.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.SendStart();

            Page page = application.MainPage;
            if (page is INavigationPageController navigation)
            {
                navigation.PushRequested += OnPushRequested;
                navigation.PopRequested += OnPopRequested;
            }
            Show(page);
        }

        /// <summary>
        /// The back button goes to the app's page first; at its first page the activity closes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }

        void Show(Page page)
        {
            // Each element gets its native view, and with it a size and a place on the screen.
            foreach (var element in Descendants(page))
            {
                element.EffectControlProvider = new Renderer(element);
                if (element is VisualElement visual)
                    visual.IsPlatformEnabled = true;
            }
            page.Layout(new Rectangle(Point.Zero, Forms.ScreenSize));
            if (page is NavigationPage navigationPage)
                navigationPage.CurrentPage.Layout(new Rectangle(Point.Zero, Forms.ScreenSize));
            page.SendAppearing();
        }

        void OnPushRequested(object sender, NavigationRequestedEventArgs e)
        {
            // The new page is already the navigation page's current one; the page it covers is
            // under it.
            var navigation = (INavigationPageController)sender;
            navigation.Peek(1).SendDisappearing();
            Show(e.Page);
            e.Task = Task.FromResult(true);
        }

        void OnPopRequested(object sender, NavigationRequestedEventArgs e)
        {
            // The leaving page is still on the stack, so its Disappearing can remove it itself.
            var navigation = (INavigationPageController)sender;
            Page uncovered = navigation.Peek(1);
            e.Page.SendDisappearing();
            uncovered.SendAppearing();
            e.Task = Task.FromResult(true);
        }

        static System.Collections.Generic.IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The native view of one element, which gives the element's effects their control.
        /// </summary>
        sealed class Renderer : IEffectControlProvider
        {
            readonly global::Android.Views.View view;

            public Renderer(Element element)
            {
                view = element is Label || element is Button
                    ? new global::Android.Widget.TextView()
                    : new global::Android.Views.View();
            }

            public void RegisterEffect(Effect effect)
            {
                if (effect is PlatformEffect platformEffect)
                {
                    platformEffect.SetContainer(view);
                    platformEffect.SetControl(view);
                }
            }
        }
    }
}
