/*
 * Shapes of the results JSON. The lowercase property names match the JSON keys, and every value is
 * kept as a string. A results response groups Results by draw type and date. A date response lists
 * past draw dates and the start and end of upcoming live windows.
 */
using System.Collections.ObjectModel;

namespace My4DApp.Models
{
    public enum ResultType
    {
        M,
        PMP,
        ST,
        SG,
        GP23_1
    }

    public class Results
    {
        public string type { get; set; }
        public string value_type { get; set; }
        public string value { get; set; }
        public string run_no { get; set; }
    }

    public class ResultsGroup
    {
        public string type { get; set; }
        public string date { get; set; }
        /// <summary>
        /// ObservableCollection lets bound lists update when items are added or removed.
        /// </summary>
        public ObservableCollection<Results> result { get; set; }
    }

    public class ResultsResponse
    {
        public ObservableCollection<ResultsGroup> result { get; set; }
    }

    public class ResultDate
    {
        public string type { get; set; }
        public string date { get; set; }
    }

    public class LiveDate
    {
        public string start { get; set; }
        public string end { get; set; }
    }

    public class ResultDateResponse
    {
        public ObservableCollection<ResultDate> dates { get; set; }
        public ObservableCollection<LiveDate> next_live_dates { get; set; }
    }
}
