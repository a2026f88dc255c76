/*
 * Boots the app on a small data set and checks the home screen. The home tabs are the selection
 * page first, then one tab per server page. The tests then check what a result tab shows, tile
 * taps, date picking, refreshing and web tabs. Draws holds two Magnum days and one Da Ma Cai day,
 * so a date with no draw can be tested against it.
 */
using System.Linq;
using System.Threading.Tasks;
using My4DApp.Views.MainPage;
using My4DApp.Views.ResultPanel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using XamEffects;
using Xunit;
using static My4DApp.Tests.AppRun;

namespace My4DApp.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Magnum today (seed 4100) and yesterday (4200), Da Ma Cai today (5100).
        /// </summary>
        static readonly JObject[] Draws = { Draw("M", Today, 4100), Draw("M", Today.AddDays(-1), 4200), Draw("PMP", Today, 5100) };

        [Fact]
        public async Task TheHomeHasTheSelectionAndATabPerServerPage()
        {
            using var run = await Start(Data(Draws));

            var titles = await OnMain(() => run.Home.Children.Select(p => p.Title).ToArray());

            Assert.IsType<MainSelection>(await OnMain(() => run.Home.Children[0]));
            Assert.Equal(new[] { "Magnum", "Da Ma Cai", "News" }, titles.Skip(1));
            Assert.IsType<StandardWebPanel>(await OnMain(() => run.Tab("News")));
        }

        [Fact]
        public async Task ATileTapOpensItsPagesTab()
        {
            using var run = await Start(Data(Draws));

            await OnMain(() =>
            {
                // The list's template is instantiated by hand and bound to the first pair. Its
                // second BorderView is then tapped, which is the pair's Da Ma Cai tile.
                var list = Find<ListView>(run.Home.Children[0]).Single();
                var cell = (ViewCell)list.ItemTemplate.CreateContent();
                cell.Parent = list;
                cell.BindingContext = run.Vm.GamePairs[0];
                Tap(Find<BorderView>(cell.View).ElementAt(1));
            });

            await Until(() => run.Home.CurrentPage.Title == "Da Ma Cai", "the Da Ma Cai tab");
        }

        [Fact]
        public async Task AResultTabShowsTheLatestDraw()
        {
            using var run = await Start(Data(Draws));

            var screen = await OnMain(() => Screen(run.Tab("Magnum")));

            // 4110 and 4130 are further numbers that Draw derives from seed 4100. Yesterday's 4200
            // draw must not appear on the latest view.
            Assert.Contains("4100\n", screen);
            Assert.Contains("4110\n", screen);
            Assert.Contains("4130\n", screen);
            Assert.Contains(Today.ToString("dd/MM/yyyy") + "\n", screen);
            Assert.Contains("R4100\n", screen);
            Assert.DoesNotContain("4200", screen);
        }

        [Fact]
        public async Task PickingADateShowsItsDrawOrAlertsThatThereIsNone()
        {
            using var run = await Start(Data(Draws));
            var picker = await OnMain(() => Find<DatePicker>(run.Tab("Magnum")).Single());

            await OnMain(() => picker.Date = Today.AddDays(-1));
            await Until(() => Screen(run.Tab("Magnum")).Contains("R4200"), "the older draw");

            await OnMain(() => picker.Date = Today.AddDays(-5));
            // Five days back has no draw, so the app raises an alert whose text shows up in
            // Output.
            await Until(() => Output.Contains($"-- alert: No Result: No Result on {Today.AddDays(-5):yyyy-MM-dd} 00:00:00 [OK]"), "the alert");
        }

        [Fact]
        public async Task RefreshShowsTheChangedNumbers()
        {
            using var run = await Start(Data(Draws));
            var undrawn = Draw("ST", Today, 0);
            // A null-dated ST draw is served alongside the new numbers. The refresh must still
            // show both changed tabs.
            undrawn["date"] = null;
            run.Write(Data(new[] { undrawn, Draw("M", Today, 4700), Draw("PMP", Today, 5700) }));

            // The Refresh button is the BorderView whose tap parameter is "Refresh". Refreshing on
            // Magnum also updates the Da Ma Cai tab.
            await OnMain(() => Tap(Find<BorderView>(run.Tab("Magnum")).Single(b => (string)Commands.GetTapParameter(b) == "Refresh")));

            await Until(() => Screen(run.Tab("Magnum")).Contains("4700\n") && Screen(run.Tab("Da Ma Cai")).Contains("5700\n"), "the new numbers");
        }

        [Fact]
        public async Task AWebTabLoadsItsUrlWhenItAppears()
        {
            using var run = await Start(Data(Draws));
            var web = await OnMain(() => run.Tab("News"));

            // The web source is read only after the tab becomes current, since the test expects
            // the URL to load when the tab appears.
            await OnMain(() => run.Home.CurrentPage = web);

            var source = await OnMain(() => Find<WebView>(web).Single().Source);
            Assert.Equal("http://127.0.0.1:9/NEWS", ((UrlWebViewSource)source).Url);
        }
    }
}
