/*
 * Turns the result rows for one draw into a single display object and handles the tap commands of
 * a result panel. Setting ThisResult runs CreateData, which copies the panel's colours and title,
 * formats ResultDate and places each row's value in a numbered field chosen by its value_type,
 * then publishes the object as CurrentData. ExecuteItemTap reads AllDates, filtered to entries
 * whose upper-cased type equals ResultType, to step to a neighbouring date or offer a choice of
 * dates. It changes ResultDate and reports the date and type by sending a RefreshInfo message
 * rather than loading results itself.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Collections.Generic;
using My4DApp.Models;
using My4DApp.ViewModels;
using FormsToolkit;
using My4DApp.Views.Main;

namespace My4DApp.Views.ResultPanel
{
    /// <summary>
    /// Message payload with the draw date string and result type, sent as "UpdateResult" when the
    /// date changes and as "UpdateResultLive" on refresh.
    /// </summary>
    public class RefreshInfo
    {
        public string date { get; set; }
        public string Type { get; set; }
    }

    public class ResultViewModel : ViewModelBase
    {
        /// <summary>
        /// ResultDate must be a string DateTime.Parse accepts before ThisResult is set, since
        /// CreateData parses it; ResultType is not set here and must be assigned before any command
        /// runs.
        /// </summary>
        public ResultViewModel(
            INavigation n,
            string mResultDate,
            string mBackgroundColor,
            string mResultTitle,
            string mTitleColor)
        : base(n)
        {
            ResultDate = mResultDate;
            BackgroundColor = mBackgroundColor;
            ResultTitle = mResultTitle;
            TitleColor = mTitleColor;
        }

        /// <summary>
        /// These four strings are copied into each display object by CreateData, so later changes
        /// show only after ThisResult is set again.
        /// </summary>
        public string BackgroundColor { get; set; }
        public string ResultDate { get; set; }
        public string ResultTitle { get; set; }
        public string TitleColor { get; set; }

        private bool _isLive;
        public bool IsLive
        {
            get
            {
                return _isLive;
            }
            set { SetProperty(ref _isLive, value); }
        }

        /// <summary>
        /// Starts empty; until it is filled, Next and Previous send nothing and Date offers an
        /// empty list.
        /// </summary>
        private ObservableCollection<ResultDate> _AllDates = new ObservableCollection<ResultDate>();
        public ObservableCollection<ResultDate> AllDates
        {
            get
            {
                return _AllDates;
            }
            set { SetProperty(ref _AllDates, value); }
        }

        private ObservableCollection<Models.Results> _thisResult;
        public ObservableCollection<Models.Results> ThisResult
        {
            get
            {
                return _thisResult;
            }
            // Every assignment rebuilds the display object; an empty collection leaves CurrentData
            // as it was, and the collection must not be null because CreateData reads its Count.
            set
            {
                SetProperty(ref _thisResult, value);
                var data = CreateData(_thisResult);
                if (data != null)
                {
                    // Passing through null first means CurrentData never goes straight from one
                    // object to the next, so bindings see a reset before the new data.
                    CurrentData = null;
                    CurrentData = data;
                }
            }
        }

        private ThisResultData _CurrentData;
        public ThisResultData CurrentData
        {
            get
            {
                return _CurrentData;
            }
            set { SetProperty(ref _CurrentData, value); }
        }

        /// <summary>
        /// Run number and logo come from the first row only, so all rows are expected to belong to
        /// one draw of one type. Every row is tested against all 26 patterns: a row matching none
        /// is ignored, a later row with the same value_type overwrites an earlier one, and fields
        /// with no row keep their default.
        /// </summary>
        public ThisResultData CreateData(ObservableCollection<Models.Results> tResult)
        {
            if (tResult.Count == 0)
            {
                return null;
            }
            var data = new ThisResultData();
            data.Background = BackgroundColor;
            data.Title = ResultTitle;
            data.TitleColor = TitleColor;
            // A first row of type M gives the logo M.png.
            data.Logo = tResult[0].type + ".png";
            // Parsed with the current culture; for example "2019-03-05 00:00:00" gives ResultDate
            // 05/03/2019 and ResultDay Tuesday in an English culture, with / replaced by the
            // culture's date separator, while ResultDateRaw keeps the string unchanged.
            DateTime date = DateTime.Parse(ResultDate);
            data.ResultDateRaw = ResultDate;
            data.ResultDate = date.ToString("dd/MM/yyyy");
            data.ResultDay = date.ToString("dddd");
            data.ResultNo = tResult[0].run_no;
            // HH is the 24-hour clock, so 14:05 shows as 14:05.
            data.LastUpdated = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            foreach (var row in tResult)
            {
                // Pattern index n fills field n+1: for a row of type ST, value_type ST_s[0] goes
                // to s1 and ST_c[9] to c10. Three t, thirteen s and ten c slots are mapped.
                if (row.value_type == row.type + "_t[0]")
                {
                    data.t1 = row.value;
                }
                if (row.value_type == row.type + "_t[1]")
                {
                    data.t2 = row.value;
                }
                if (row.value_type == row.type + "_t[2]")
                {
                    data.t3 = row.value;
                }
                if (row.value_type == row.type + "_s[0]")
                {
                    data.s1 = row.value;
                }
                if (row.value_type == row.type + "_s[1]")
                {
                    data.s2 = row.value;
                }
                if (row.value_type == row.type + "_s[2]")
                {
                    data.s3 = row.value;
                }
                if (row.value_type == row.type + "_s[3]")
                {
                    data.s4 = row.value;
                }
                if (row.value_type == row.type + "_s[4]")
                {
                    data.s5 = row.value;
                }
                if (row.value_type == row.type + "_s[5]")
                {
                    data.s6 = row.value;
                }
                if (row.value_type == row.type + "_s[6]")
                {
                    data.s7 = row.value;
                }
                if (row.value_type == row.type + "_s[7]")
                {
                    data.s8 = row.value;
                }
                if (row.value_type == row.type + "_s[8]")
                {
                    data.s9 = row.value;
                }
                if (row.value_type == row.type + "_s[9]")
                {
                    data.s10 = row.value;
                }
                if (row.value_type == row.type + "_s[10]")
                {
                    data.s11 = row.value;
                }
                if (row.value_type == row.type + "_s[11]")
                {
                    data.s12 = row.value;
                }
                if (row.value_type == row.type + "_s[12]")
                {
                    data.s13 = row.value;
                }
                if (row.value_type == row.type + "_c[0]")
                {
                    data.c1 = row.value;
                }
                if (row.value_type == row.type + "_c[1]")
                {
                    data.c2 = row.value;
                }
                if (row.value_type == row.type + "_c[2]")
                {
                    data.c3 = row.value;
                }
                if (row.value_type == row.type + "_c[3]")
                {
                    data.c4 = row.value;
                }
                if (row.value_type == row.type + "_c[4]")
                {
                    data.c5 = row.value;
                }
                if (row.value_type == row.type + "_c[5]")
                {
                    data.c6 = row.value;
                }
                if (row.value_type == row.type + "_c[6]")
                {
                    data.c7 = row.value;
                }
                if (row.value_type == row.type + "_c[7]")
                {
                    data.c8 = row.value;
                }
                if (row.value_type == row.type + "_c[8]")
                {
                    data.c9 = row.value;
                }
                if (row.value_type == row.type + "_c[9]")
                {
                    data.c10 = row.value;
                }
            }
            return data;
        }

        /// <summary>
        /// Compared exactly with each date's upper-cased type, so it must be upper case for any
        /// date to match; it is also sent in every message.
        /// </summary>
        public string ResultType { get; set; }

        #region Commands

        private ICommand cmdItemTap;
        public ICommand CommandItemTap
        {
            get
            {
                // Created once and reused; a parameter that is not a string arrives as null, which
                // ExecuteItemTap ignores.
                return cmdItemTap ?? (cmdItemTap = new Command(async p => await ExecuteItemTap(p as string)));
            }
        }

        /// <summary>
        /// Every path returns true, so the result carries no outcome; the effect lies only in the
        /// messages sent and the change to ResultDate.
        /// </summary>
        public async Task<bool> ExecuteItemTap(string id)
        {
            if (id != null)
            {
                switch (id)
                {
                    case "Refresh":
                        {
                            // Asks for the current date again without changing ResultDate.
                            MessagingService.Current.SendMessage<RefreshInfo>("UpdateResultLive", new RefreshInfo { date = ResultDate, Type = ResultType.ToString() });
                            return true;
                        }
  
                    
                    case "Next":
                        {
                            // Collects this type's dates in AllDates order; the step then moves to
                            // the entry one position earlier in that list.
                            List<string> strAllDate = new List<string>();
                            foreach (var results in AllDates)
                            {
                                if (results.type.ToUpper() == ResultType.ToString())
                                {
                                    strAllDate.Add(results.date);
                                }
                            }
                            for (int i = 0; i < strAllDate.Count; i++)
                            {
                                DateTime dDate = DateTime.Parse(strAllDate[i]);

                                // The date is rebuilt in the server's form, e.g. 2019-03-05
                                // becomes "2019-03-05 00:00:00", the form of ResultDate and of
                                // the cache keys.
                                var strTempDate = dDate.ToString("yyyy-MM-dd") + " 00:00:00";
                                // Example: with dates A, B, C and ResultDate equal to B in this
                                // form, ResultDate becomes A and the message is sent for A.
                                if (ResultDate == strTempDate)
                                {
                                    try
                                    {
                                        // If the match is the first entry, i - 1 is out of range;
                                        // the exception is caught and the scan goes on, so unless
                                        // a later entry matches as well, nothing is sent.
                                        DateTime dTemp = DateTime.Parse(strAllDate[i - 1]);

                                        ResultDate = dTemp.ToString("yyyy-MM-dd") + " 00:00:00";
                                        MessagingService.Current.SendMessage<RefreshInfo>("UpdateResult", new RefreshInfo { date = ResultDate, Type = ResultType.ToString()  });
                                        return true;
                                    }
                                    catch (Exception)
                                    { 
                                        continue;
                                    }
                                }
                            
                            }
                            // Reached when no entry matches ResultDate or no earlier entry exists;
                            // ResultDate stays unchanged.
                            return true;
                        }

                    case "Previous":
                        {
                            List<string> strAllDate = new List<string>();
                            foreach (var results in AllDates)
                            {
                                if (results.type.ToUpper() == ResultType.ToString())
                                {
                                    strAllDate.Add(results.date);
                                }
                            }
                            // Scans from the end and moves one position later in the list, the
                            // mirror of Next: with A, B, C and ResultDate at B it goes to C, and a
                            // match on the last entry hits an out-of-range index that is caught.
                            for (int i = strAllDate.Count - 1; i >= 0; i--)
                            {
                                DateTime dDate = DateTime.Parse(strAllDate[i]);

                                var strTempDate = dDate.ToString("yyyy-MM-dd") + " 00:00:00";
                                if (ResultDate == strTempDate)
                                {
                                    try
                                    {
                                        DateTime dTemp = DateTime.Parse(strAllDate[i + 1]);

                                        ResultDate = dTemp.ToString("yyyy-MM-dd") + " 00:00:00";
                                        MessagingService.Current.SendMessage<RefreshInfo>("UpdateResult", new RefreshInfo { date = ResultDate, Type = ResultType.ToString() });
                                        return true;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }
                            }
                            break;
                        }
                   

                    // Does nothing and returns true.
                    case "OKDate":
                        break;
                    case "Date":
                        {
                            // At most 11 labels: intCount is checked after each entry, so the loop
                            // stops once the eleventh matching date has been added, taking entries
                            // in AllDates order.
                            List<string> labels = new List<string>();
                            int intCount = 0;
                            foreach (var results in AllDates)
                            {
                                if (results.type.ToUpper() == ResultType.ToString())
                                {
                                    DateTime aDate = DateTime.Parse(results.date);
                                    labels.Add(aDate.ToString("dddd, dd MMMM yyyy"));
                                    intCount++;
                                }
                                if (intCount > 10)
                                {
                                    break;
                                }
                            }
                            string[] items = new string[labels.Count];
                            int index = 0;
                            foreach (var label in labels)
                            {
                                items[index] = label;
                                index++;
                            }

                            // Sends the labels as a choice list even when it is empty; OnCompleted
                            // receives the chosen label.
                            MessagingService.Current.SendMessage<MessagingServiceChoice>("Choice", new MessagingServiceChoice()
                            {
                                Title = "Dates",
                                Items = items,
                                OnCompleted = (resultState) =>
                                {
                                    // A cancelled or empty choice leaves ResultDate unchanged and
                                    // sends nothing.
                                    if ((resultState == "") || (resultState == null))
                                    {
                                        // do nothing                                            
                                    }
                                    else
                                    {
                                        // Maps the label back by formatting every matching entry
                                        // the same way, not only the first eleven; the first entry
                                        // whose label matches wins, so two entries on the same day
                                        // resolve to the one earlier in AllDates.
                                        foreach (var results in AllDates)
                                        {
                                            if (results.type.ToUpper() == ResultType.ToString())
                                            {
                                                DateTime aDate = DateTime.Parse(results.date);
                                                if (resultState == aDate.ToString("dddd, dd MMMM yyyy"))
                                                {
                                                    // Here ResultDate takes the raw stored string, the
                                                    // form that "Next" and "Previous" compare against.
                                                    ResultDate = results.date;
                                                    MessagingService.Current.SendMessage<RefreshInfo>("UpdateResult", new RefreshInfo { date = ResultDate, Type = ResultType.ToString() });
                                                    return;
                                                }
                                                intCount++;
                                            }

                                        }
                                    }
                                }
                            });
                            break;
                        }
                }
            }
            return true;
        }
        #endregion
    }
}
