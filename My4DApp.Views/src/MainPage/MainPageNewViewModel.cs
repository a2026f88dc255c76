/*
 * A view model for a results page, exposing two bound collections: a fixed panel of three sample
 * entries built by RefreshView, and server results fetched by date through LoadResultAd. Fetched
 * groups are also indexed by type and then by date in latest_dictResults, which persists across
 * loads. Both commands are created on first access and reused, and IsBusy keeps a second load from
 * starting while one is running. CommandItemTap dispatches on a string id, and only "Press" does
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using MvvmHelpers;
using My4DApp.Interface;
using System.Net.Http;
using Newtonsoft.Json;
using My4DApp.Models;
using My4DApp.Helper;

namespace My4DApp.Views.MainPage
{
    public class MainPageNewViewModel : ViewModels.ViewModelBase
    {

        #region Fields  
        /// <summary>
        /// Stays null until RefreshView runs, so the "Press" tap, which indexes item 0, needs
        /// RefreshView to have been called first.
        /// </summary>
        private ObservableCollection<Result4D> mAllResultPanel;
        private bool _refresh;
        private ObservableCollection<ResultsGroup> _AllResult;
        #endregion
        /// <summary>
        /// Never cleared, so entries build up across loads, and a type key that is already present
        /// is never updated by a later load.
        /// </summary>
        public Dictionary<string, Dictionary<string, ObservableCollection<Results>>> latest_dictResults = new Dictionary<string, Dictionary<string, ObservableCollection<Results>>>();

        #region Properties 

        public ObservableCollection<Result4D> AllResultPanel
        {
            get { return mAllResultPanel; }
            set { SetProperty(ref mAllResultPanel, value); }
        }
        public bool Refresh
        {
            get { return _refresh; }
            set { SetProperty(ref _refresh, value); }
        }
        public ObservableCollection<ResultsGroup> AllResult
        {
            get { return _AllResult; }
            set { SetProperty(ref _AllResult, value); }
        }
        #endregion



        public MainPageNewViewModel() : base(null)
        {
        }
        
        public void RefreshView()
        {
            //Main View Panel
            ObservableCollection<Result4D> AllResultPanelTemp = new ObservableCollection<Result4D>();
            // The items are added to a local collection and assigned once at the end, so bindings
            // see a single property change rather than one per item.
            AllResultPanelTemp.Add(new Result4D
            {
                ResultName = "Magnum 4D",
                ResultNo = "12/443",
                ResultDate = "14/03/2019",
                ResultDay = "[WED]",
                ResultImageURL = "magnum.jpg",
                M1_Result = "5899",
                M2_Result = "5577",
                M3_Result = "4452"
            });

            AllResultPanelTemp.Add(new Result4D
            {
                ResultName = "ToTo Sport",
                ResultNo = "133/12",
                ResultDate = "14/03/2019",
                ResultDay = "[WED]",
                ResultImageURL = "toto.jpg",
                M1_Result = "5899",
                M2_Result = "5577",
                M3_Result = "4452"
            });

            AllResultPanelTemp.Add(new Result4D
            {
                ResultName = "Big Sweep",
                ResultNo = "78/55",
                ResultDate = "14/03/2019",
                ResultDay = "[WED]",
                ResultImageURL = "bigsweep.png",
                M1_Result = "5899",
                M2_Result = "5577",
                M3_Result = "4452"
            });




            AllResultPanel = AllResultPanelTemp;
        }

        #region Command

        public ICommand LoadResultAd
        {
            get
            {
                // The command parameter is cast to string, so a non-string parameter throws inside
                // the async lambda instead of reaching the load.
                return loadResultCommand ?? (loadResultCommand = new Command(async (d) => await ExecuteLoadResultAsync((string)d)));
            }
        }

        public async Task<bool > ExecuteLoadResultAsync(string Date)
        {
            // A call made while a load is running returns false at once; the finally block clears
            // IsBusy on every path that got past this check.
            if (IsBusy)
                return false;
  
            try
            {
                IsBusy = true;
                    using var httpClient = new HttpClient();
                    // A response body larger than this buffer limit makes GetAsync throw, and the
                    // catch leads to a false result.
                    httpClient.MaxResponseContentBufferSize = 256000;
                    await Task.Delay(200);
                    // The date string is used as given, with " 00:00:00" appended to it in the
                    // query.
                    var uri = new Uri(string.Format(Settings.Current.ServerURL + "result?date=" + Date + " 00:00:00", string.Empty));
                    try
                    {
                        var response = await httpClient.GetAsync(uri);
                        if (response.IsSuccessStatusCode)
                        {
                            var results = JsonConvert.DeserializeObject<ResultsResponse>(await response.Content.ReadAsStringAsync());

                            // The whole collection is replaced; if the JSON has no result list,
                            // the loop below throws, the inner catch takes it, and the method
                            // returns false.
                            AllResult = results.result;

                            foreach (ResultsGroup resultGroup in AllResult)
                            {
                                // Only the first group seen for a type fills its entry: groups A
                                // on d1, A on d2 and B with no date give A holding only d1 and B
                                // holding an empty dictionary.
                                if (!latest_dictResults.ContainsKey(resultGroup.type))
                                {
                                    latest_dictResults.Add(resultGroup.type, new Dictionary<string, ObservableCollection<Results>>());
                                    if (resultGroup.date != null)
                                    {
                                        latest_dictResults[resultGroup.type].Add(resultGroup.date, resultGroup.result);
                                    }
                                }
                            }
                            // The finally block still runs after this return, so IsBusy is reset.
                            return true;
                        }
                    }
                    catch (Exception se)
                    {

                    }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                IsBusy = false;
 
            }
            // This is reached on a non-success status or a caught exception, so no results were
            // loaded.
            return false;
        }



        ICommand loadResultCommand;
        #endregion
        #region Command
        public ICommand CommandItemTap
        {
            // The cast with as gives null for a non-string parameter, and null matches no case
            // below.
            get { return cmdItemTap ?? (cmdItemTap = new Command(async p => await ExecuteItemTap(p as string))); }
        }

        public async Task<bool> ExecuteItemTap(string id)
        {

            switch (id)
            {
                case "Press":
                    // Setting Refresh to its opposite makes every tap raise a change notification
                    // on Refresh.
                    AllResultPanel[0].ResultName = "data-" + new Random().Next().ToString();
                    Refresh = !Refresh;
                    break;
                case "Next":
                    break;
                case "Previous":
                    break;
                case "Date":
                    break;
                case "OKDate":
                    break;
            }
          
            // Returns true for every id, including ones that match no case.
            return true;
        }
 
        ICommand cmdItemTap;
        #endregion

    }
}
