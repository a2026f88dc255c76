/*
 * Shows one result type on a page whose binding context is a ResultViewModel, and keeps it in step
 * with the shared MainViewModel. The constructor fills the view model's header data, first from
 * the latest date or today, then from the first entry found for this result type. It also
 * subscribes to a refresh message named after the result type. Picking a date sends an
 * "UpdateResult" request, and the refresh handler then looks up the returned date in the shared
 * results.
 */
using System;
using System.ComponentModel;
using System.Linq;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace My4DApp.Views.ResultPanel;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StardardResultPanel : ContentPage 
{
    Main.MainViewModel vm;
    string resultType;
    ResultViewModel resultVm;
    public StardardResultPanel(string Title, Main.MainViewModel _vm, string mresultType, string BackgroundColor, string ResultTitle, string TitleColor,string TitleDisplay="",string LogoURL="")
    {
        this.Title = ResultTitle;
        resultType = mresultType;
        InitializeComponent();
        vm = _vm;        
        vm.ResultType = resultType;
        if(LogoURL == "")
        {
            // Without a logo URL, the icon name is built from the Title argument, so "X" becomes
            // "X2.png".
            this.IconImageSource = Title + "2.png";
        }
        else
        {
            this.IconImageSource = LogoURL;
        }
        DateTime CurrentDate;
        // An empty latest date falls back to the current time; any other text must be parseable by
        // DateTime.Parse or the constructor throws.
        if (vm.ResultDateLatest == "")
            CurrentDate = DateTime.Now;
        else
            CurrentDate = DateTime.Parse(vm.ResultDateLatest);

        this.BindingContext = resultVm = new ResultViewModel(this.Navigation,vm.ResultDateLatest, BackgroundColor,ResultTitle,TitleColor);
        resultVm.ResultType = resultType;
        vm.ResultDate = vm.ResultDateLatest;

        Main.ThisResultData thisResultData = new();
        thisResultData.Background = BackgroundColor;
        thisResultData.Title = ResultTitle;
        thisResultData.TitleColor = TitleColor;
        thisResultData.Logo = Title + ".png";
        thisResultData.ResultDay = CurrentDate.ToString("dddd");
        // Used for display only; lookups by date use the "yyyy-MM-dd 00:00:00" text built in
        // OnDateSelected.
        thisResultData.ResultDate = CurrentDate.ToString("dd-MM-yyyy");
        resultVm.CurrentData = thisResultData;
        resultVm.AllDates = vm.AllDates;

        // Removing any earlier handler under this message name before subscribing keeps a rebuilt
        // page from stacking duplicate handlers.
        MessagingService.Current.Unsubscribe<RefreshInfo>($"RefreshResult_{mresultType}");

        MessagingService.Current.Subscribe<RefreshInfo>($"RefreshResult_{mresultType}", (s, refreshinfo) =>
        {
            //check if got the result
            resultVm.IsBusy = false;
            if (vm.latest_dictResults!=null && vm.latest_dictResults.Count > 0)
            {
                foreach (string key in vm.latest_dictResults.Keys)
                {
                    if (key == resultType.ToString()) //this symbol
                    {
                        // A refresh applies when it names this type or "all". It returns after the
                        // matching key whether or not a date matched, so ThisResult is left
                        // unchanged when the date is missing.
                        if (key == refreshinfo.Type || refreshinfo.Type == "all")
                        {
                            foreach (string date in vm.latest_dictResults[key].Keys)
                            {
                                if (date == refreshinfo.date)
                                {
                                    resultVm.ThisResult = vm.latest_dictResults[key][date];
                                }
                            }

                            return;
                        }
                    }
                }
            }
        });

        //initialization
        if (vm.latest_dictResults!=null && vm.latest_dictResults.Count > 0)
        {
            foreach(var key in vm.latest_dictResults.Keys)
            {
                if (key == resultType.ToString()) //this symbol
                {
                    if (vm.latest_dictResults[key].Count > 0)
                    {                        
                        // Takes whichever date entry the dictionary enumerates first.
                        resultVm.ThisResult = vm.latest_dictResults[key].ElementAt(0).Value;
                    }

                    break;
                }
            }
        }
        resultVm.PropertyChanged += ResultVm_PropertyChanged;
        
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private void ResultVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }


    private void OnDateSelected(object sender, DateChangedEventArgs args)
    {
        
        // Midnight is appended so the text is compared exactly against date keys in
        // latest_dictResults.
        resultVm.ResultDate = args.NewDate.ToString("yyyy-MM-dd") + " 00:00:00";
        MessagingService.Current.SendMessage("UpdateResult", new RefreshInfo() { date = resultVm.ResultDate, Type = resultVm.ResultType.ToString() });
    }
}
