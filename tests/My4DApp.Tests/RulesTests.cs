/*
 * Unit tests of the model and view-model rules, built without a running app. Setters on
 * ThisResultData clean prize strings. CreateData maps result rows into numbered slots.
 * SetupSelection pairs the pages, and ResultDateLatest falls back when there is no cache.
 */
using System.Collections.ObjectModel;
using My4DApp.Models;
using My4DApp.Views.Main;
using My4DApp.Views.ResultPanel;
using Xunit;

namespace My4DApp.Tests
{
    public class RulesTests
    {
        [Fact]
        public void PrizesDropTheirPrefixAndSpecialsTheirSuffix()
        {
            // Top prizes keep what follows the dash ("1-1234" gives "1234") and specials keep what
            // precedes it ("5678-2" gives "5678"). An empty value or a bare "-12" becomes "---".
            var data = new ThisResultData { t1 = "1-1234", t2 = "5678", s1 = "5678-2", s2 = "---", s3 = "", s4 = "-12" };

            Assert.Equal("1234", data.t1);
            Assert.Equal("5678", data.t2);
            Assert.Equal("5678", data.s1);
            Assert.Equal("---", data.s2);
            Assert.Equal("---", data.s3);
            Assert.Equal("---", data.s4);
        }

        [Fact]
        public void CreateDataFillsTheSlotsNamedByValueType()
        {
            var vm = new ResultViewModel(null, "2026-12-13 00:00:00", "#FFF", "Magnum", "#222");
            var rows = new ObservableCollection<Results>
            {
                new Results { type = "M", value_type = "M_t[2]", value = "3-7710", run_no = "5123/26" },
                new Results { type = "M", value_type = "M_s[12]", value = "2394-12", run_no = "5123/26" },
                new Results { type = "M", value_type = "M_c[9]", value = "0172", run_no = "5123/26" },
                new Results { type = "M", value_type = "PMP_c[0]", value = "9999", run_no = "5123/26" }
            };

            // The index in brackets is zero-based: M_t[2] fills t3, M_s[12] fills s13 and M_c[9]
            // fills c10. The PMP_c[0] row sits under type M and must leave c1 null.
            var data = vm.CreateData(rows);

            Assert.Equal(("7710", "2394", "0172", null), (data.t3, data.s13, data.c10, data.c1));
            // The constructor's date string comes back as day/month/year with its weekday name,
            // and the logo is the type with ".png".
            Assert.Equal(("5123/26", "M.png", "13/12/2026", "Sunday"), (data.ResultNo, data.Logo, data.ResultDate, data.ResultDay));
            // An empty row collection gives null instead of an empty data object.
            Assert.Null(vm.CreateData(new ObservableCollection<Results>()));
        }

        [Fact]
        public void SetupSelectionPairsThePagesAndKeepsAnOddLastOne()
        {
            var vm = new MainViewModel(null);
            vm.AllPages = new ObservableCollection<PagesDetail>
            {
                new PagesDetail { type = "M" }, new PagesDetail { type = "PMP" }, new PagesDetail { type = "ST" }
            };

            // Three pages give two pairs: M with PMP, then ST alone with a null partner.
            vm.SetupSelection();

            Assert.Equal(2, vm.GamePairs.Count);
            Assert.Equal(("M", "PMP"), (vm.GamePairs[0].Item1.type, vm.GamePairs[0].Item2.type));
            Assert.Equal("ST", vm.GamePairs[1].Item1.type);
            Assert.Null(vm.GamePairs[1].Item2);
        }

        [Fact]
        public void ResultDateLatestIsEmptyWithoutACache()
        {
            var vm = new MainViewModel(null) { ResultType = "M" };

            // With no cached results for the type, the property is an empty string.
            Assert.Equal("", vm.ResultDateLatest);
        }
    }
}
