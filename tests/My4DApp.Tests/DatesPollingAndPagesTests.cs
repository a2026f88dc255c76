/*
 * Drives the running app through the AppRun helpers and checks what it renders. Start boots it on
 * a JSON data set. OnMain runs each UI action on the main thread. Until polls the rendered screen
 * text or view-model state until the expected value appears. run.Write swaps the served data
 * mid-test, so a later screen change can only come from a reload: a command, the live poll, the
 * timer or a dialog. The last test calls the view model directly to check the true and false
 * results of a load.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using My4DApp.Helper;
using My4DApp.Views.Main;
using My4DApp.Views.MainPage;
using My4DApp.Views.ResultPanel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using XamForms.Controls;
using Xunit;
using static My4DApp.Tests.AppRun;

namespace My4DApp.Tests
{
    public class DatesPollingAndPagesTests
    {
        [Fact]
        public async Task TheDateListOffersElevenDatesAndNextAndPreviousStepThroughThem()
        {
            // Twelve Magnum draws, one per day back from today, with seed 4000 + 100 × i: today is
            // 4000, two days back is 4200 and three days back is 4300. A single PMP draw sits
            // alongside them.
            var draws = Enumerable.Range(0, 12).Select(i => Draw("M", Today.AddDays(-i), 4000 + 100 * i)).Append(Draw("PMP", Today, 9000));
            using var run = await Start(Data(draws));
            var tab = await OnMain(() => run.Tab("Magnum"));
            var vm = (ResultViewModel)tab.BindingContext;

            await OnMain(() => vm.CommandItemTap.Execute("Date"));
            await Until(() => run.Activity.ActionSheet != null, "the date list");

            var dates = run.Activity.ActionSheet.Buttons.ToArray();
            // Twelve Magnum dates exist, yet the sheet is expected to list eleven.
            Assert.Equal(11, dates.Length);
            // Index 2 is two days back, so the sheet lists the newest date first, written with the
            // full weekday and month names.
            Assert.Equal(Today.AddDays(-2).ToString("dddd, dd MMMM yyyy"), dates[2]);
            await OnMain(() => run.Activity.ActionSheet.SetResult(dates[2]));
            await Until(() => Screen(tab).Contains("R4200"), "the picked draw");

            // From the draw two days back, Previous moves one day older, to the 4300 draw, and
            // Next returns to 4200.
            await OnMain(() => vm.CommandItemTap.Execute("Previous"));
            await Until(() => Screen(tab).Contains("R4300"), "the older draw");
            await OnMain(() => vm.CommandItemTap.Execute("Next"));
            await Until(() => Screen(tab).Contains("R4200"), "the newer draw");
        }

        [Fact]
        public async Task LivePollingReloadsTodayInTheForegroundOnly()
        {
            // The live window runs from an hour before now to an hour after, so the app treats
            // today as being drawn.
            var live = new JObject { ["start"] = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), ["end"] = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") };
            JObject LiveDay(int seed) => Data(new[] { Draw("M", Today, seed), Draw("PMP", Today, seed + 50) }, live);
            // The second argument adjusts the view model before the run. TimeSpanSeconds is set to
            // 1 so that a live reload lands within the Until wait.
            using var run = await Start(LiveDay(4100), vm => vm.TimeSpanSeconds = 1);
            var tab = await OnMain(() => run.Tab("Magnum"));

            // Nothing is tapped after this write, so only the live poll can bring 4600 onto the
            // screen.
            run.Write(LiveDay(4600));
            await Until(() => Screen(tab).Contains("4600\n"), "the live numbers");

            await OnMain(() => Application.Current.SendSleep());
            // This wait lets any poll already running finish before the data changes. The
            // three-second wait after the write covers several one-second intervals, and 4600 must
            // still be shown.
            await Task.Delay(2500);
            run.Write(LiveDay(4800));
            await Task.Delay(3000);
            Assert.Contains("4600\n", await OnMain(() => Screen(tab)));

            await OnMain(() => Application.Current.SendResume());
            // On resume, polling starts again and picks up the 4800 data that was written while
            // the app slept.
            await Until(() => Screen(tab).Contains("4800\n"), "the numbers after resume");
        }

        [Fact]
        public async Task TmrGetResultReloadsTheShownDateEveryTenSeconds()
        {
            using var run = await Start(Data(new[] { Draw("M", Today, 4100), Draw("PMP", Today, 5100) }));
            var tab = await OnMain(() => run.Tab("Magnum"));

            // The timer is started first and the data is replaced afterwards, so 4900 only appears
            // if a later tick reloads it.
            await OnMain(() => run.Vm.tmrGetResult());
            run.Write(Data(new[] { Draw("M", Today, 4900), Draw("PMP", Today, 5100) }));

            await Until(() => Screen(tab).Contains("4900\n"), "the reloaded numbers");
        }

        [Fact]
        public async Task TheDateDialogLoadsThePickedDayIntoTheLastRefreshedTab()
        {
            // The PMP draw three days back carries seed 5400 and is what the dialog should load.
            using var run = await Start(Data(new[] { Draw("M", Today, 4100), Draw("PMP", Today, 5100), Draw("PMP", Today.AddDays(-3), 5400) }));
            var tab = await OnMain(() => run.Tab("Da Ma Cai"));
            // Refreshing the Da Ma Cai tab makes it the last refreshed tab, which the dialog's
            // result is expected to land in.
            await OnMain(() => ((ResultViewModel)tab.BindingContext).CommandItemTap.Execute("Refresh"));
            await Until(() => !run.Vm.IsBusy, "the refresh");
            var bar = await OnMain(() => new TopBar(run.Vm));
            // A freshly built TopBar must show the view model's ResultDate in one of its labels.
            Assert.Contains(await OnMain(() => run.Vm.ResultDate), await OnMain(() => Find<Label>(bar).Select(l => l.Text)));

            // The date area is taken to be the only StackLayout in the bar that has a gesture
            // recognizer.
            await OnMain(() => Tap(Find<StackLayout>(bar).Single(s => s.GestureRecognizers.Any())));
            await Until(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is NavigationPage { CurrentPage: PickDate }, "the date dialog");
            var dialog = await OnMain(() => ((NavigationPage)Application.Current.MainPage.Navigation.ModalStack.Last()).CurrentPage);
            await OnMain(() => Find<Calendar>(dialog).Single().SelectedDate = Today.AddDays(-3));
            await OnMain(() => Find<Button>(dialog).Single().SendClicked());

            await Until(() => Screen(tab).Contains("R5400"), "the picked day's draw");
            // latest_dictResults is keyed by type and then by the draw date in the form yyyy-MM-dd
            // followed by a zero time.
            Assert.True(run.Vm.latest_dictResults["PMP"].ContainsKey(Today.AddDays(-3).ToString("yyyy-MM-dd") + " 00:00:00"));
            await Until(() => Application.Current.MainPage.Navigation.ModalStack.Count == 0, "the dialog to close");
        }

        [Fact]
        public async Task MainHasTheFiveOperatorTabsAndKeepsTheCurrentOne()
        {
            using var run = await Start(Data(new[] { Draw("M", Today, 4100) }));

            var titles = await OnMain(() => run.FirstPage.Children.Select(p => p.Title).ToArray());
            // Titles are read before the switch. Selecting child 3 must also set Vm.CurrentPage to
            // 3.
            await OnMain(() => run.FirstPage.CurrentPage = run.FirstPage.Children[3]);

            Assert.Equal(new[] { "Magnum 万能", "Da Ma Cai 大马彩", "TOTO 多多", "Singapore 4D", "GP23 Lotto (1)" }, titles);
            Assert.Equal(3, run.Vm.CurrentPage);
        }

        [Fact]
        public async Task TheCarouselPageShowsItsCardsRedrawsOnPressAndLoadsResults()
        {
            using var run = await Start(Data(new[] { Draw("M", Today, 4100), Draw("PMP", Today, 5100) }));
            var page = await OnMain(() => new MainPageNew());
            var vm = (MainPageNewViewModel)page.BindingContext;

            await OnMain(() => Application.Current.MainPage.Navigation.PushModalAsync(page));
            await Until(() => new[] { "Magnum 4D", "ToTo Sport", "Big Sweep" }.All(Screen(page).Contains), "the three cards");
            await OnMain(() => Tap(Find<XamEffects.BorderView>(page).First()));
            // Tapping the first card redraws it with a new name beginning with "data-", and the
            // test waits until that name is on screen.
            await Until(() => Screen(page).Contains(vm.AllResultPanel[0].ResultName + "\n") && vm.AllResultPanel[0].ResultName.StartsWith("data-"), "the renamed card");

            await OnMain(() => vm.LoadResultAd.Execute(""));
            await Until(() => vm.AllResult?.Count == 2, "the results");
            Assert.Equal(new[] { "M", "PMP" }, vm.latest_dictResults.Keys);
            // A new MainPageViewModel starts with four entries, whatever the loaded data holds.
            Assert.Equal(4, new MainPageViewModel().AllResult.Count);

            var undrawn = Draw("ST", Today, 0);
            // A draw with a null date is still expected to load successfully, returning true.
            undrawn["date"] = null;
            run.Write(Data(new[] { undrawn, Draw("M", Today, 4100) }));
            Assert.True(await vm.ExecuteLoadResultAsync(""));
            // Moving the server path from /public/ to /none/ makes the same load return false.
            Settings.Current.ServerURL = Settings.Current.ServerURL.Replace("/public/", "/none/");
            Assert.False(await vm.ExecuteLoadResultAsync(""));
        }
    }
}
