/*
 * Builds a fixed list of four sample draw results and exposes it as a bindable collection, with
 * Result4D as the shape of each entry.
 */
using System.Collections.ObjectModel;
using My4DApp.ViewModels;

namespace My4DApp.Views.MainPage
{
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty, so the getter returns a collection even before the constructor replaces
        /// it.
        /// </summary>
        private ObservableCollection<Result4D> mAllResult = new ObservableCollection<Result4D>();

        public ObservableCollection<Result4D> AllResult
        {
            get { return mAllResult; }
            // The property name is passed as a literal string, so renaming the property means
            // updating this string too.
            set { SetProperty(ref mAllResult, value, "AllResult"); }
        }

        public MainPageViewModel() : base(null)
        {
            // Three standard entries, then one special entry that sets Special true and Standard
            // false and fills the Special fields in place of ResultNo, ResultDate and ResultDay.
            var d = new ObservableCollection<Result4D>
            {
new Result4D { ResultName = "Magnum 4D", ResultNo = "12/443",ResultDate="14/03/2019",ResultDay="[WED]",ResultImageURL="magnum.jpg", M1_Result="5899", M2_Result="5577", M3_Result="4452"},
new Result4D { ResultName = "ToTo Sport", ResultNo = "133/12",ResultDate="14/03/2019",ResultDay="[WED]",ResultImageURL="toto.jpg", M1_Result="5899", M2_Result="5577", M3_Result="4452"},
new Result4D { ResultName = "Big Sweep", ResultNo = "78/55",ResultDate="14/03/2019",ResultDay="[WED]",ResultImageURL="bigsweep.png",M1_Result="5899", M2_Result="5577", M3_Result="4452"},
new Result4D {Special=true,Standard=false,SpecialResult1="zHorse.png",  SpecialResult2="n23.png",  SpecialResult3="m99.png", ResultName = "Big Sweep", SpecialResultNo = "78/55",SpecialResultDate="14/03/2019",SpecialResultDay="[WED]",ResultImageURL="hero.jpg", M1_Result="5899", M2_Result="5577", M3_Result="4452"},


            };

            // Both assignments go through SetProperty, so AllResult briefly holds null before
            // taking the new list.
            AllResult = null;
            AllResult = d;
        }
    }

    public class Result4D
    {
        public string ResultName { get; set; }
        public string ResultDate { get; set; }
        public string ResultDay { get; set; }
        public string ResultNo { get; set; }
        public string ResultImageURL { get; set; }
        public string M1_Result { get; set; }
        public string M2_Result { get; set; }
        public string M3_Result { get; set; }
        /// <summary>
        /// Defaults to true, so an entry counts as standard unless it sets Standard to false, as
        /// the fourth sample does.
        /// </summary>
        public bool Standard { get; set; } = true;
        public bool Special { get; set; }
        public string SpecialResult1 { get; set; }
        public string SpecialResult2 { get; set; }
        public string SpecialResult3 { get; set; }
        public string SpecialResultDate { get; set; }
        public string SpecialResultDay { get; set; }
        public string SpecialResultNo { get; set; }
    }
}
