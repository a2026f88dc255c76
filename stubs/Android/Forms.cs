// Stand-in for Xamarin.Forms' Android platform, with no renderer of views: Forms.Init installs headless
// platform services, and the activity shows the app's pages as Android's platform does (lifecycle,
// appearing, modal pages, alerts, action sheets, the renderers registered for pages) and writes what
// the screen shows to standard output.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            // Always the phone idiom here, while Android's platform chooses phone or tablet from
            // the device's screen width.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            static readonly Handler main = new Handler(Looper.MainLooper);

            public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;
            /// <summary>
            /// Always light here, while Android reports the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => main.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                main.PostDelayed(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }, (long)interval.TotalMilliseconds);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            // Android's text sizes in scaled pixels.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size switch { NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Title => 24, _ => 14 };

            /// <summary>
            /// Every name gives Color.Default here, while Android looks the name up among its
            /// system colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws here, while Android's platform services return an isolated storage file for
            /// the app.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// Throws here, while Android supplies a ticker that drives animations.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();

            /// <summary>
            /// Only writes the address here, while Android starts an activity to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("-- open: " + uri);

            public void QuitApplication() => Environment.Exit(0);

            /// <summary>
            /// Returns an empty size here, while Android measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();

        public static object GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var r) ? r : null;

        internal static void SetRenderer(VisualElement element, object renderer) => renderers.AddOrUpdate(element, renderer);
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        static readonly object dialogs = new object();
        Application application;
        Page shown;
        bool drawPending;

        // The action sheet on screen, until the user picks one of its buttons.
        public ActionSheetArguments ActionSheet { get; private set; }

        public void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            application.ModalPushed += (s, e) => Show(e.Modal);
            application.ModalPopped += (s, e) => Show(application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(dialogs, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"-- alert: {alert.Title}: {alert.Message} [{alert.Cancel}]");
                // Answers false at once, as if cancel were pressed, while Android shows a dialog
                // and waits for the user.
                alert.SetResult(false);
            });
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogs, Page.ActionSheetSignalName, (page, sheet) =>
            {
                // Nothing answers the sheet here, so it stays pending until code calls SetResult
                // on ActionSheet; Android would show a dialog.
                ActionSheet = sheet;
                Console.WriteLine($"-- action sheet: {sheet.Title}: {string.Join(" | ", sheet.Buttons)} [{sheet.Cancel}]");
            });
            application.SendStart();
            Show(application.MainPage);
        }

        void Show(Page page)
        {
            if (page == shown)
                return;
            shown?.SendDisappearing();
            shown = page;
            Attach(page);
            page.SendAppearing();
            ScheduleDraw();
        }

        // Enables the shown pages, creates their registered renderers and watches what they draw.
        void Attach(Element element)
        {
            if (element is Page page)
            {
                page.IsPlatformEnabled = true;
                var type = Registrar.Registered.GetHandlerType(page.GetType());
                // Only renderers that are TabbedPageRenderer are created here, while Android
                // creates a renderer for each element.
                if (Platform.GetRenderer(page) == null && type != null && Activator.CreateInstance(type, this) is AppCompat.TabbedPageRenderer renderer)
                {
                    Platform.SetRenderer(page, renderer);
                    renderer.SetElement(page);
                }
            }
            element.PropertyChanging -= OnPropertyChanging;
            element.PropertyChanging += OnPropertyChanging;
            element.PropertyChanged -= OnPropertyChanged;
            element.PropertyChanged += OnPropertyChanged;
            foreach (var child in ((IElementController)element).LogicalChildren)
                Attach(child);
        }

        void OnPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && sender is TabbedPage tabs)
                tabs.CurrentPage?.SendDisappearing();
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TabbedPage.CurrentPage) && sender is TabbedPage tabs)
                tabs.CurrentPage?.SendAppearing();
            if (e.PropertyName is "Text" or "ItemsSource" or "IsVisible" or "CurrentPage" or "Title")
                ScheduleDraw();
        }

        void ScheduleDraw()
        {
            if (drawPending)
                return;
            drawPending = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                drawPending = false;
                Console.Write(Screen.Draw(shown));
            });
        }
    }

    // What a page shows: its title, its tabs, and the text of its visible labels and of the items of
    // its lists, as the platform would lay them out.
    public static class Screen
    {
        public static string Draw(Page page)
        {
            var text = new StringBuilder();
            Draw(page, text);
            return text.ToString();
        }

        static void Draw(Element element, StringBuilder text)
        {
            switch (element)
            {
                case VisualElement visual when !visual.IsVisible:
                    return;
                case NavigationPage navigation:
                    Draw(navigation.CurrentPage, text);
                    return;
                case TabbedPage tabs:
                    text.AppendLine($"== {tabs.Title ?? tabs.GetType().Name} ==");
                    text.AppendLine(string.Join(" | ", tabs.Children.Select(p => p == tabs.CurrentPage ? $"[{p.Title}]" : p.Title)));
                    foreach (var child in tabs.Children)
                        Draw(child, text);
                    return;
                case Page page:
                    text.AppendLine($"== {page.Title ?? page.GetType().Name} ==");
                    break;
                case Label label when !string.IsNullOrEmpty(label.Text):
                    text.AppendLine(label.Text);
                    break;
                case ListView list:
                    DrawItems(list, list.ItemsSource, list.ItemTemplate, text);
                    return;
                case ItemsView items:
                    DrawItems(items, items.ItemsSource, items.ItemTemplate, text);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Draw(child, text);
        }

        static void DrawItems(Element parent, IEnumerable items, DataTemplate template, StringBuilder text)
        {
            foreach (var item in items ?? new object[0])
            {
                var content = (Element)template.CreateContent();
                content.Parent = parent;
                content.BindingContext = item;
                Draw(content is ViewCell cell ? cell.View : content, text);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class TabbedPageRenderer : global::Android.Views.ViewGroup, IRegisterable
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        public TabbedPage Element { get; private set; }

        public global::Android.Views.ViewGroup ViewGroup => this;

        // Builds the pager and a tab for each page, then hands the page over and lays it out.
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TabbedPage)element;
            var tabs = new TabLayout(Context);
            AddView(new ViewPager(Context));
            AddView(tabs);
            foreach (var page in Element.Children)
            {
                var tab = tabs.NewTab().SetText(page.Title);
                tabs.AddTab(tab);
                SetTabIcon(tab, page.IconImageSource as FileImageSource);
            }
            OnElementChanged(new ElementChangedEventArgs<TabbedPage>(old, Element));
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementPropertyChanged(Element, new PropertyChangedEventArgs("Renderer"));
            // Lays out at a fixed 1080 by 1920 here, while Android uses the size the parent gives
            // the renderer.
            Layout(0, 0, 1080, 1920);
        }

        [Obsolete]
        protected virtual void SetTabIcon(TabLayout.Tab tab, FileImageSource icon)
        {
            if (icon != null)
                tab.SetIcon(new global::Android.Graphics.Drawables.Drawable());
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
