// Stand-in for the Android SDK and its support libraries: the device's types that the Droid project
// calls, with the main thread's looper, views that hold what a screen would draw, and resources read
// from the app's own Resources folder, found through its Resource class as Android's build names it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always reports P here; on Android, SdkInt is the running device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; private set; }

        // Runs the main looper on the calling thread, which becomes the app's main thread.
        public static void Loop()
        {
            MainLooper.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            foreach (var action in MainLooper.queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On Android, an uncaught exception in a posted action ends the app; this loop
                    // writes it to standard error and carries on.
                    Console.Error.WriteLine(e);
                }
            }
        }

        internal void Post(Action action) => queue.Add(action);

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));
        }
    }

    public class Handler
    {
        readonly Looper looper;

        public Handler(Looper looper) => this.looper = looper;

        public bool Post(Action action)
        {
            looper.Post(action);
            // Always true here; Android's Handler.post returns false when the looper is quitting.
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(t => looper.Post(action));
            return true;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        // What the system calls when it creates the activity.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Resources Resources { get; } = new Resources();
        public Resources.Theme Theme { get; } = new Resources.Theme();
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public class Theme
        {
        }

        public ColorStateList GetColorStateList(int id) => new ColorStateList(Load(id, "color").Root);

        /// <summary>
        /// The theme is ignored here, while Android uses it to resolve theme attributes in the
        /// list.
        /// </summary>
        public ColorStateList GetColorStateList(int id, Theme theme) => GetColorStateList(id);

        internal View Inflate(int id, Context context) => Inflate(Load(id, "layout").Root, context);

        View Inflate(XElement element, Context context)
        {
            var type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName)
                ?? typeof(View).Assembly.GetType("Android.Views." + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, context);
            var id = Attribute(element, "id");
            if (id != null)
                view.Id = IdOf("id", id.Substring(id.IndexOf('/') + 1));
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Inflate(child, context));
            return view;
        }

        internal static string Attribute(XElement element, string name) =>
            element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;

        // The app's resource ids are the constants of its Resource class, one nested class a type.
        static readonly Lazy<Type> resourceClass = new Lazy<Type>(() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>() is { IsApplication: true } r ? a.GetType(r.FullName) : null)
                .First(t => t != null));

        static Type Ids(string kind) => resourceClass.Value.GetNestedTypes().First(t => t.Name.ToLowerInvariant() == kind);

        static int IdOf(string kind, string name) => (int)Ids(kind).GetField(name).GetValue(null);

        static XDocument Load(int id, string kind)
        {
            var field = Ids(kind).GetFields().First(f => (int)f.GetValue(null) == id);
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", kind);
            return XDocument.Load(Directory.GetFiles(folder, field.Name + ".*").First());
        }
    }

    public class ColorStateList
    {
        readonly List<(string[] States, int Color)> items = new List<(string[], int)>();

        internal ColorStateList(XElement selector)
        {
            foreach (var item in selector.Elements())
            {
                // Only states set to true are kept here; Android also honours a state set to
                // false, which requires that state to be absent.
                var states = item.Attributes().Where(a => a.Name.LocalName.StartsWith("state_") && a.Value == "true")
                    .Select(a => a.Name.LocalName).ToArray();
                var color = Resources.Attribute(item, "color").TrimStart('#');
                items.Add((states, (int)Convert.ToUInt32(color.Length == 6 ? "FF" + color : color, 16)));
            }
        }

        // The colour of the first item whose states are all in the given set, as Android picks it.
        public int GetColorForState(string[] stateSet, int defaultColor) =>
            items.Where(i => i.States.All(stateSet.Contains)).Select(i => i.Color).DefaultIfEmpty(defaultColor).First();

        public int DefaultColor => GetColorForState(new string[0], 0);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public ColorStateList TintList { get; private set; }

        public void SetTintList(ColorStateList tint) => TintList = tint;
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View
    {
        public View(Context context) => Context = context;

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;

        public virtual T FindViewById<T>(int id) where T : View => Id == id ? this as T : null;

        /// <summary>
        /// OnLayout always gets changed as true here, while Android passes whether the view's
        /// bounds really changed.
        /// </summary>
        public void Layout(int l, int t, int r, int b) => OnLayout(true, l, t, r, b);

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => children.Add(child);

        public override T FindViewById<T>(int id) =>
            base.FindViewById<T>(id) ?? children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
    }
}

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }
    }

    public class TextView : View
    {
        public enum BufferType
        {
            Normal,
            Spannable,
            Editable
        }

        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; private set; }
        public ColorStateList TextColors { get; private set; }

        /// <summary>
        /// The buffer type is ignored here; Android uses it to decide whether the stored text is
        /// spannable or editable.
        /// </summary>
        public void SetText(string text, BufferType type) => Text = text;

        public void SetTextColor(ColorStateList colors) => TextColors = colors;
    }
}

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    using Drawables = global::Android.Graphics.Drawables;
    public static class DrawableCompat
    {
        public static Drawables.Drawable Wrap(Drawables.Drawable drawable) => drawable;

        public static void SetTintList(Drawables.Drawable drawable, ColorStateList tint) => drawable.SetTintList(tint);
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout : ViewGroup
    {
        readonly List<Tab> tabs = new List<Tab>();

        public TabLayout(Context context) : base(context)
        {
        }

        public int TabCount => tabs.Count;

        /// <summary>
        /// An index out of range throws here, while Android's TabLayout.getTabAt returns null.
        /// </summary>
        public Tab GetTabAt(int index) => tabs[index];

        public Tab NewTab() => new Tab(Context);

        public void AddTab(Tab tab) => tabs.Add(tab);

        public class Tab
        {
            readonly Context context;

            internal Tab(Context context) => this.context = context;

            public string Text { get; private set; }
            public Drawable Icon { get; private set; }
            public View CustomView { get; private set; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetIcon(Drawable icon)
            {
                Icon = icon;
                return this;
            }

            public Tab SetCustomView(int layoutResId)
            {
                CustomView = context.Resources.Inflate(layoutResId, context);
                return this;
            }
        }
    }
}
