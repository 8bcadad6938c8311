// Stand-in for an Android phone running one app: it starts the launcher activity on the UI thread,
// shows the screen as text, and passes on taps and the back button.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Xamarin.Forms;

namespace AndroidDevice
{
    public class Phone
    {
        readonly TextWriter output;
        Looper looper;
        Activity activity;
        Page shownPage;

        /// <summary>
        /// output receives the screen each time it changes page, and what the device says.
        /// </summary>
        public Phone(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// The exception that escaped app code and ended the app, if any.
        /// </summary>
        public Exception Crash
        {
            get { return looper?.Crash; }
        }

        /// <summary>
        /// Raised on the UI thread when an exception escapes app code.
        /// </summary>
        public event Action<Exception> Crashed;

        /// <summary>
        /// True once the app has closed, by the back button on its first page.
        /// </summary>
        public bool IsClosed
        {
            get { return activity == null || activity.IsFinishing; }
        }

        /// <summary>
        /// Starts the UI thread and, on it, the app's launcher activity.
        /// </summary>
        public void Start()
        {
            looper = Looper.PrepareMainLooper();
            looper.Crashed += ex => Crashed?.Invoke(ex);
            Type launcher = FindLauncherActivity();
            OnUiThread(() =>
            {
                activity = (Activity)Activator.CreateInstance(launcher);
                typeof(Activity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(activity, new object[] { null });
                shownPage = CurrentPage();
                if (Xamarin.Forms.Application.Current.MainPage is NavigationPage navigation)
                {
                    navigation.Pushed += (s, e) => PageChanged();
                    navigation.Popped += (s, e) => PageChanged();
                }
            });
            Settle();
        }

        /// <summary>
        /// Stops the app's UI thread.
        /// </summary>
        public void Stop()
        {
            looper?.Quit();
        }

        /// <summary>
        /// Carries out one typed command and returns false when the device should stop.
        /// </summary>
        public bool Execute(string line)
        {
            string command = line.Trim();
            if (command.Length == 0)
                return true;
            if (command == "quit")
                return false;

            if (command.StartsWith("tap "))
                Say(Tap(command.Substring(4).Trim()));
            else if (command == "back")
                Back();
            else if (command != "look")
                Say("unknown command: " + command + " (tap NAME, back, look, quit)");

            if (IsClosed)
            {
                Say("the app has closed");
                return false;
            }
            output.Write(Screen());
            return Crash == null;
        }

        /// <summary>
        /// Taps the element called name, or else the first one whose text is name; returns what
        /// the device says when it takes no tap, or null.
        /// </summary>
        public string Tap(string name)
        {
            string said = null;
            OnUiThread(() =>
            {
                Page page = CurrentPage();
                var names = NamesOf(page);
                var elements = Descendants(page).ToList();
                Element target = elements.FirstOrDefault(e => names.TryGetValue(e, out string n) && n == name)
                    ?? elements.FirstOrDefault(e => TextOf(e) == name && IsShown(e))
                    ?? elements.FirstOrDefault(e => TextOf(e) == name);

                if (target == null)
                    said = "nothing called " + name + " on the screen";
                else if (!IsShown(target))
                    said = name + " is hidden: no tap";
                else if (!IsEnabled(target))
                    said = name + " is disabled: no tap";
                else
                    said = Touch(elements, names, target, name);
            });
            Settle();
            return said;
        }

        /// <summary>
        /// Presses the back button.
        /// </summary>
        public void Back()
        {
            OnUiThread(() => activity.OnBackPressed());
            Settle();
        }

        /// <summary>
        /// The current page as text: its title, then each shown label, button and named box, in
        /// the order of the page's tree.
        /// </summary>
        public string Screen()
        {
            string screen = "";
            OnUiThread(() => screen = Draw(CurrentPage()));
            return screen;
        }

        void PageChanged()
        {
            Page page = CurrentPage();
            if (page == shownPage)
                return;
            shownPage = page;
            output.Write(Draw(page));
        }

        static string Draw(Page page)
        {
            var names = NamesOf(page);
            var text = new StringBuilder();
            text.AppendLine("== " + page.Title + " ==");
            foreach (var element in Descendants(page).Where(IsShown))
            {
                names.TryGetValue(element, out string name);
                string id = name == null ? "" : " " + name;
                if (element is Label label)
                    text.AppendLine("Label" + id + ": " + label.Text);
                else if (element is Button button)
                    text.AppendLine("Button" + id + ": " + button.Text + " [" + button.BackgroundColor.ToHex() + "]"
                        + (IsEnabled(button) ? "" : " (disabled)"));
                else if (element is BoxView && name != null)
                    text.AppendLine("BoxView" + id);
            }
            return text.ToString();
        }

        Page CurrentPage()
        {
            Page page = Xamarin.Forms.Application.Current.MainPage;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        /// <summary>
        /// The x:Name of each named element of the page, from the fields the XAML compiler made.
        /// </summary>
        static Dictionary<Element, string> NamesOf(Page page)
        {
            var names = new Dictionary<Element, string>();
            foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.GetCustomAttribute<GeneratedCodeAttribute>() != null && field.GetValue(page) is Element element)
                    names[element] = field.Name;
            }
            return names;
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Touches the screen at the centre of target. What takes touches there gets the tap: the
        /// target, or the element it lies in, such as a tappable panel around a label.
        /// </summary>
        static string Touch(List<Element> elements, Dictionary<Element, string> names, Element target, string name)
        {
            Element touched = TopmostAt(elements, Centre(target));
            bool inTouched = false;
            for (Element e = target; e != null; e = e.Parent)
                inTouched |= e == touched;

            if (touched != null && !inTouched)
                return name + " is covered by " + (names.TryGetValue(touched, out string cover) ? cover : touched.GetType().Name) + ": no tap";
            if (touched is Button button)
                button.SendClicked();
            else if (touched is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                tap.SendTapped(view);
            else
                return name + " takes no tap";
            return null;
        }

        /// <summary>
        /// The element that a finger at point touches: the last shown one in tree order, so the
        /// one drawn on top, that takes touches there.
        /// </summary>
        static Element TopmostAt(List<Element> elements, Point point)
        {
            return elements.LastOrDefault(e => IsShown(e) && TakesTouches(e) && ScreenBounds((VisualElement)e).Contains(point));
        }

        /// <summary>
        /// Buttons, views with gestures, boxes and panels with a background take touches; text
        /// and bare layouts let them through to what lies below.
        /// </summary>
        static bool TakesTouches(Element element)
        {
            if (!(element is VisualElement visual) || visual.InputTransparent)
                return false;
            if (element is Button || element is BoxView)
                return true;
            if (element is View view && view.GestureRecognizers.Count > 0)
                return true;
            return element is Layout && visual.BackgroundColor != Color.Default;
        }

        static Point Centre(Element element)
        {
            return ScreenBounds((VisualElement)element).Center;
        }

        /// <summary>
        /// Where the element is drawn on the screen, its translation included.
        /// </summary>
        static Rectangle ScreenBounds(VisualElement element)
        {
            double x = 0, y = 0;
            for (Element e = element; e is VisualElement visual; e = e.Parent)
            {
                x += visual.X + visual.TranslationX;
                y += visual.Y + visual.TranslationY;
            }
            return new Rectangle(x, y, element.Width, element.Height);
        }

        static string TextOf(Element element)
        {
            return (element as Button)?.Text ?? (element as Label)?.Text;
        }

        static bool IsShown(Element element)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                    return false;
            }
            return true;
        }

        static bool IsEnabled(Element element)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                    return false;
            }
            return true;
        }

        void Say(string words)
        {
            if (words != null)
                output.WriteLine("(" + words + ")");
        }

        void OnUiThread(Action action)
        {
            if (Crash != null)
                throw new InvalidOperationException("The app has crashed.", Crash);
            looper.Send(action);
            if (Crash != null)
                throw new InvalidOperationException("The app has crashed.", Crash);
        }

        /// <summary>
        /// Waits for the app to finish what a command started, short animations included.
        /// </summary>
        void Settle()
        {
            WaitIdle();
            Thread.Sleep(300);
            WaitIdle();
        }

        void WaitIdle()
        {
            for (int i = 0; i < 100 && !looper.IsIdle && Crash == null; i++)
                Thread.Sleep(20);
        }

        /// <summary>
        /// The activity the app's manifest marks as its launcher, found among the installed
        /// assemblies.
        /// </summary>
        static Type FindLauncherActivity()
        {
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                foreach (var type in SafeTypes(assembly))
                {
                    if (type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                        return type;
                }
            }
            throw new InvalidOperationException("No activity is marked MainLauncher.");
        }

        static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
