/*
 * Runs the Android app inside the test process. A background thread, started once, acts as
 * Android's main looper, and everything written to the console is captured as the screen. Start
 * prepares the data and server, then creates MainActivity on that thread and waits for the tabbed
 * home; Dispose sends the app to sleep and closes the server. The looper, Application.Current,
 * Settings and the captured output are shared by every test, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using My4DApp.Droid;
using My4DApp.Helper;
using My4DApp.Views.Main;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace My4DApp.Tests
{
    // Starts the app as Android does, MainActivity on a main thread, against the results server on a
    // free port with a data file the test writes, and reads what the screen shows.
    public sealed class AppRun : IDisposable
    {
        /// <summary>
        /// Collects everything the app and the stubs write to the console, across all tests.
        /// </summary>
        static readonly StringWriter screen = new StringWriter();
        static readonly TextWriter output = TextWriter.Synchronized(screen);
        /// <summary>
        /// Created with the other static fields before a test first uses AppRun, so the console is
        /// redirected before anything writes to it.
        /// </summary>
        static readonly Handler main = StartMainThread();
        /// <summary>
        /// Read once, so the dates in the data and in assertions agree even if a run crosses
        /// midnight.
        /// </summary>
        public static readonly DateTime Today = DateTime.Today;

        readonly HttpListener server;
        readonly string dataFile = Path.GetTempFileName();

        AppRun(JObject data)
        {
            Write(data);
            // Port 0 makes the system pick a free port; the probe is stopped at once so that the
            // server can bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = ResultsServer.Start(port, dataFile);
            // Set before the activity exists, so the app's first requests already go to this
            // server.
            Settings.Current.ServerURL = $"http://127.0.0.1:{port}/api/public/";
        }

        public MainActivity Activity { get; private set; }
        public Main FirstPage { get; private set; }
        public MainViewModel Vm => (MainViewModel)FirstPage.BindingContext;
        public TabbedMain Home => (TabbedMain)((NavigationPage)Application.Current.MainPage).CurrentPage;
        /// <summary>
        /// Takes the lock that the synchronized writer's methods hold, so a read never overlaps a
        /// write from the main thread.
        /// </summary>
        public static string Output { get { lock (output) return screen.ToString(); } }

        // Runs MainActivity's OnCreate as Android would, then waits for the home.
        public static async Task<AppRun> Start(JObject data, Action<MainViewModel> beforeLoad = null)
        {
            var run = new AppRun(data);
            // The app must be built on the looper's thread, because the platform compares the
            // calling thread with MainLooper.Thread.
            await OnMain(() =>
            {
                run.Activity = new MainActivity();
                run.Activity.PerformCreate(null);
                run.FirstPage = (Main)((NavigationPage)Application.Current.MainPage).CurrentPage;
                // Runs inside the same posted action, so it acts on the view model before any work
                // the page has queued on the main thread.
                beforeLoad?.Invoke(run.Vm);
            });
            // ShowHome replaces MainPage with a navigation page showing TabbedMain, which is what
            // this waits for.
            await Until(() => Application.Current.MainPage is NavigationPage { CurrentPage: TabbedMain }, "the home");
            return run;
        }

        public void Write(JObject data) => File.WriteAllText(dataFile, data.ToString());

        public Page Tab(string title) => Home.Children.First(p => p.Title == title);

        public void Dispose()
        {
            // Sleep clears IsForeground and the new ResID ends the polling chain; Wait blocks
            // until the main thread has done both, and only then is the server closed.
            OnMain(() =>
            {
                Application.Current.SendSleep();
                Settings.Current.ResID = Guid.NewGuid().ToString();
            }).Wait();
            server.Close();
        }

        public static Task OnMain(Action action) => OnMain(() => { action(); return true; });

        public static Task<T> OnMain<T>(Func<T> func)
        {
            // Without this option, SetResult would run the awaiting test code inline on the looper
            // thread and hold up the loop.
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            main.Post(() =>
            {
                // Exceptions go back to the caller's task instead of the looper, which would only
                // log them.
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static async Task Until(Func<bool> condition, string what)
        {
            // Tries the condition on the main thread every 100 ms for up to 20 s; on timeout it
            // fails with the last 3000 characters of output.
            for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; await Task.Delay(100))
                if (await OnMain(condition))
                    return;
            Assert.Fail("timed out waiting for " + what + "\n" + Output.Substring(Math.Max(0, Output.Length - 3000)));
        }

        public static string Screen(Page page) => Xamarin.Forms.Platform.Android.Screen.Draw(page);

        public static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        }

        /// <summary>
        /// Depth-first with the root first, keeping only the elements that are T.
        /// </summary>
        public static IEnumerable<T> Find<T>(Element root) where T : Element =>
            ((IElementController)root).LogicalChildren.SelectMany(Find<T>).Prepend(root as T).Where(e => e != null);

        public static JObject Page(string type, string name, int order, string section = "result") =>
            new JObject { ["name"] = name, ["logo"] = type + ".png", ["type"] = type, ["color"] = "#FFFF00", ["title_color"] = "#222",
                ["section_type"] = section, ["order"] = order.ToString(), ["URL"] = "http://127.0.0.1:9/" + type };

        // A draw whose numbers count up from seed: prizes seed.., specials seed+10.., consolations seed+30..
        public static JObject Draw(string type, DateTime date, int seed) =>
            new JObject
            {
                ["type"] = type, ["date"] = date.ToString("yyyy-MM-dd"), ["run_no"] = "R" + seed,
                ["t"] = new JArray(Enumerable.Range(0, 3).Select(i => $"{i + 1}-{seed + i}")),
                ["s"] = new JArray(Enumerable.Range(0, 13).Select(i => $"{seed + 10 + i}-{i + 1}")),
                ["c"] = new JArray(Enumerable.Range(0, 10).Select(i => $"{seed + 30 + i}"))
            };

        /// <summary>
        /// Builds data with three pages, the third in the web section. Each draw comes from Draw:
        /// with seed 100, its t entries run 1-100 to 3-102, its s entries 110-1 to 122-13 and its c
        /// entries 130 to 139.
        /// </summary>
        public static JObject Data(IEnumerable<JObject> draws, params JObject[] live) =>
            new JObject
            {
                ["pages"] = new JArray(Page("M", "Magnum", 0), Page("PMP", "Da Ma Cai", 1), Page("NEWS", "News", 2, "web")),
                ["draws"] = new JArray(draws), ["live"] = new JArray(live)
            };

        static Handler StartMainThread()
        {
            Console.SetOut(output);
            // A background thread so it never keeps the test process alive, since Loop never
            // returns.
            new Thread(Looper.Loop) { IsBackground = true }.Start();
            return new Handler(Looper.MainLooper);
        }
    }
}
