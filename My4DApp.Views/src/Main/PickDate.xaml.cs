/*
 * Defines plain data shapes for game selections, page listings and lottery-style results, and a
 * page that shows a result calendar. Page entries carry logo, colour and URL text.
 * ThisResultData's getters clean up raw values as they are read: t values keep text after a
 * hyphen, s values keep text before one, and empty s values show as "---". PickDate takes a
 * MainViewModel, uses it as the binding context and preselects the calendar date parsed from the
 * model's ResultDate string.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

namespace My4DApp.Views.Main
{
  /// <summary>
  /// A pair of GameInfo entries held as Item1 and Item2; either may be null until assigned.
  /// </summary>
  public class GameSelections
  {
    public GameInfo Item1 { get; set; }
    public GameInfo Item2 { get; set; }
  }

  public class GameInfo
  {
    public string name { get; set; }
    public string ImageURL { get; set; }
    public string type { get; set; }
    public bool IsVisible { get; set; }
  }

  /// <summary>
  /// A status and message plus a list of page entries. ObservableCollection notifies bound views
  /// when items are added or removed, but assigning a new collection raises nothing because this
  /// class has no change notification of its own.
  /// </summary>
  public class AllPagesData
  {
    public string status { get; set; }
    public string message { get; set; }
    public ObservableCollection<PagesDetail> all_pages { get; set; }
  }

  public class PagesDetail
  {
    public string name { get; set; }
    public string logo { get; set; }
    public string type { get; set; }
    public string color { get; set; }
    public string title_color { get; set; }
    public string section_type { get; set; }
    /// <summary>
    /// Order is text, so any string sort ranks "10" before "2"; numeric ordering needs a parse
    /// first.
    /// </summary>
    public string order { get; set; }
    public string URL { get; set; }
  }

  public class ThisResultData
  {
    public string ResultDateRaw { get; set; }
    public string ResultDate { get; set; }
    /// <summary>
    /// Returns "---" when ResultDate is null or empty; otherwise it parses ResultDateRaw with the
    /// current culture. It then formats that date as full weekday name, two-digit day, full month
    /// name and four-digit year. Any exception, such as a null or unparseable ResultDateRaw, is
    /// caught and also gives "---".
    /// </summary>
    public string ResultDateFormat
    {
      get
      {
        try
        {
          if (ResultDate != null && ResultDate != "")
          {
            DateTime d = DateTime.Parse(ResultDateRaw);
            return d.ToString("dddd, dd MMMM yyyy");
          }
          else
          {
            return "---";
          }
        }
        catch (Exception e)
        {
          return "---";
        }
      }
    }
    public string ResultDay { get; set; }
    public string ResultNo { get; set; }
    public string Title { get; set; }
    public string Logo { get; set; }
    public string LastUpdated { get; set; }
    /// <summary>
    /// Background and TitleColor default to the colour string "#FFF" when never set.
    /// </summary>
    public string Background { get; set; } = "#FFF";
    public string TitleColor { get; set; } = "#FFF";
    /// <summary>
    /// Backing fields start empty, so reading t1 to t3 before any assignment returns "" rather than
    /// null.
    /// </summary>
    private string _t1 = "";
    private string _t2 = "";
    private string _t3 = "";
    /// <summary>
    /// The getter keeps only the text after the first hyphen and writes it back to the field, so
    /// every read strips another segment. For "A-B-C", the first read gives "B-C" and the next
    /// gives "C". Once no hyphen is left, the value stays stable. If null is assigned, the next
    /// read throws, because IndexOf is called on the field.
    /// </summary>
    public string t1
    {
      get
      {
        if (_t1.IndexOf("-") >= 0)
        {
          _t1 = _t1.Substring(_t1.IndexOf("-") + 1);
        }

        return _t1;
      }
      set
      {
        _t1 = value;
      }

    }
    /// <summary>
    /// Same trimming rule as t1, applied to _t2.
    /// </summary>
    public string t2
    {
      get
      {
        if (_t2.IndexOf("-") >= 0)
        {
          _t2 = _t2.Substring(_t2.IndexOf("-") + 1);
        }

        return _t2;
      }
      set
      {
        _t2 = value;
      }

    }
    /// <summary>
    /// Same trimming rule as t1, applied to _t3.
    /// </summary>
    public string t3
    {
      get
      {
        if (_t3.IndexOf("-") >= 0)
        {
          _t3 = _t3.Substring(_t3.IndexOf("-") + 1);
        }

        return _t3;
      }
      set
      {
        _t3 = value;
      }
    }

    /// <summary>
    /// Backing fields for s1 to s13 start empty, so an unset s property reads as "---".
    /// </summary>
    private string _s1 = "";
    private string _s2 = "";
    private string _s3 = "";
    private string _s4 = "";
    private string _s5 = "";
    private string _s6 = "";
    private string _s7 = "";
    private string _s8 = "";
    private string _s9 = "";
    private string _s10 = "";
    private string _s11 = "";
    private string _s12 = "";
    private string _s13 = "";

    /// <summary>
    /// A value that starts with "---" is returned untouched. Otherwise the text before the first
    /// hyphen is kept and stored back, so repeat reads give the same result. If nothing is left,
    /// "---" is returned. For example, "1234-x" becomes "1234", "-x" is stored as "" and reads as
    /// "---", and "---" stays "---".
    /// </summary>
    public string s1
    {
      get
      {
        if (_s1.IndexOf("---") == 0)
        {
          return _s1;
        }
        else
        {
          if (_s1.IndexOf("-") >= 0)
          {
            _s1 = _s1.Substring(0, _s1.IndexOf("-"));
          }

          if (_s1 == "")
          {
            return "---";
          }

          return _s1;
        }
      }
      set
      {
        _s1 = value;
      }

    }
    /// <summary>
    /// Same rule as s1, applied to _s2.
    /// </summary>
    public string s2
    {
      get
      {
        if (_s2.IndexOf("---") == 0)
        {
          return _s2;
        }
        else
        {
          if (_s2.IndexOf("-") >= 0)
          {
            _s2 = _s2.Substring(0, _s2.IndexOf("-"));
          }

          if (_s2 == "")
          {
            return "---";
          }

          return _s2;
        }
      }
      set
      {
        _s2 = value;
      }

    }
    /// <summary>
    /// Here and through s12, a bare block follows the if instead of an else. Because the if branch
    /// returns, the result is the same as s1.
    /// </summary>
    public string s3
    {
      get
      {
        if (_s3.IndexOf("---") == 0)
        {
          return _s3;
        }
        {
          if (_s3.IndexOf("-") >= 0)
          {
            _s3 = _s3.Substring(0, _s3.IndexOf("-"));
          }

          if (_s3 == "")
          {
            return "---";
          }

          return _s3;
        }
      }
      set
      {
        _s3 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s4.
    /// </summary>
    public string s4
    {
      get
      {
        if (_s4.IndexOf("---") == 0)
        {
          return _s4;
        }
        {
          if (_s4.IndexOf("-") >= 0)
          {
            _s4 = _s4.Substring(0, _s4.IndexOf("-"));
          }

          if (_s4 == "")
          {
            return "---";
          }

          return _s4;
        }
      }
      set
      {
        _s4 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s5.
    /// </summary>
    public string s5
    {
      get
      {
        if (_s5.IndexOf("---") == 0)
        {
          return _s5;
        }
        {
          if (_s5.IndexOf("-") >= 0)
          {
            _s5 = _s5.Substring(0, _s5.IndexOf("-"));
          }

          if (_s5 == "")
          {
            return "---";
          }

          return _s5;
        }
      }
      set
      {
        _s5 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s6.
    /// </summary>
    public string s6
    {
      get
      {
        if (_s6.IndexOf("---") == 0)
        {
          return _s6;
        }
        {
          if (_s6.IndexOf("-") >= 0)
          {
            _s6 = _s6.Substring(0, _s6.IndexOf("-"));
          }

          if (_s6 == "")
          {
            return "---";
          }

          return _s6;
        }
      }
      set
      {
        _s6 = value;
      }

    }
    /// <summary>
    /// Same rule as s1, applied to _s7.
    /// </summary>
    public string s7
    {
      get
      {
        if (_s7.IndexOf("---") == 0)
        {
          return _s7;
        }
        {
          if (_s7.IndexOf("-") >= 0)
          {
            _s7 = _s7.Substring(0, _s7.IndexOf("-"));
          }

          if (_s7 == "")
          {
            return "---";
          }

          return _s7;
        }
      }
      set
      {
        _s7 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s8.
    /// </summary>
    public string s8
    {
      get
      {
        if (_s8.IndexOf("---") == 0)
        {
          return _s8;
        }
        {
          if (_s8.IndexOf("-") >= 0)
          {
            _s8 = _s8.Substring(0, _s8.IndexOf("-"));
          }

          if (_s8 == "")
          {
            return "---";
          }

          return _s8;
        }
      }
      set
      {
        _s8 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s9.
    /// </summary>
    public string s9
    {
      get
      {
        if (_s9.IndexOf("---") == 0)
        {
          return _s9;
        }
        {
          if (_s9.IndexOf("-") >= 0)
          {
            _s9 = _s9.Substring(0, _s9.IndexOf("-"));
          }

          if (_s9 == "")
          {
            return "---";
          }

          return _s9;
        }
      }
      set
      {
        _s9 = value;
      }

    }
    /// <summary>
    /// Same rule as s1, applied to _s10.
    /// </summary>
    public string s10
    {
      get
      {
        if (_s10.IndexOf("---") == 0)
        {
          return _s10;
        }
        {
          if (_s10.IndexOf("-") >= 0)
          {
            _s10 = _s10.Substring(0, _s10.IndexOf("-"));
          }

          if (_s10 == "")
          {
            return "---";
          }

          return _s10;
        }
      }
      set
      {
        _s10 = value;
      }

    }
    /// <summary>
    /// Same rule as s1, applied to _s11.
    /// </summary>
    public string s11
    {
      get
      {
        if (_s11.IndexOf("---") == 0)
        {
          return _s11;
        }
        {
          if (_s11.IndexOf("-") >= 0)
          {
            _s11 = _s11.Substring(0, _s11.IndexOf("-"));
          }

          if (_s11 == "")
          {
            return "---";
          }

          return _s11;
        }
      }
      set
      {
        _s11 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s12.
    /// </summary>
    public string s12
    {
      get
      {
        if (_s12.IndexOf("---") == 0)
        {
          return _s12;
        }
        {
          if (_s12.IndexOf("-") >= 0)
          {
            _s12 = _s12.Substring(0, _s12.IndexOf("-"));
          }

          if (_s12 == "")
          {
            return "---";
          }

          return _s12;
        }
      }
      set
      {
        _s12 = value;
      }
    }

    /// <summary>
    /// Same rule as s1, applied to _s13.
    /// </summary>
    public string s13
    {
      get
      {
        if (_s13.IndexOf("---") == 0)
        {
          return _s13;
        }
        else { 
          if (_s13.IndexOf("-") >= 0)
          {
            _s13 = _s13.Substring(0, _s13.IndexOf("-"));
          }

          if (_s13 == "")
          {
            return "---";
          }

          return _s13;
        }
      }
      set
      {
        _s13 = value;
      }

    }

    private string _c1 = "";
    private string _c2 = "";
    private string _c3 = "";
    private string _c4 = "";
    private string _c5 = "";
    private string _c6 = "";
    private string _c7 = "";
    private string _c8 = "";
    private string _c9 = "";
    private string _c10 = "";
    /// <summary>
    /// c1 to c10 are plain auto-properties with no trimming and no "---" fallback, so they read as
    /// null until set.
    /// </summary>
    public string c1 { get; set; }
    public string c2 { get; set; }
    public string c3 { get; set; }
    public string c4 { get; set; }
    public string c5 { get; set; }
    public string c6 { get; set; }
    public string c7 { get; set; }
    public string c8 { get; set; }
    public string c9 { get; set; }
    public string c10 { get; set; }
  }

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PickDate : ContentPage
  {
    /// <summary>
    /// Keeps the view model passed to the constructor.
    /// </summary>
    MainViewModel vm;
    public PickDate(MainViewModel _vm)
    {
      // Must run first: ResultCalendar is created while the XAML loads and is null before this
      // call.
      InitializeComponent();
      // The same view model becomes the binding context, so XAML bindings resolve against its
      // properties.
      BindingContext = vm = _vm;
      // DateTime.Parse uses the current culture. A null or unparseable ResultDate throws here, and
      // the page is not constructed.
      ResultCalendar.SelectedDate = DateTime.Parse(_vm.ResultDate);
    }
  }
}
