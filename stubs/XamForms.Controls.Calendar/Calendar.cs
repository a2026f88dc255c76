// Stand-in for the XamForms.Controls.Calendar package, which the package registry does not serve:
// a calendar view holding the selected day, two-way bound by default, and the settings the XAML sets.
using System;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class Calendar : ContentView
    {
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, BindingMode.TwoWay);

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public DayOfWeek StartDay { get; set; }
        public int SelectedBorderWidth { get; set; }
        public Color DisabledBorderColor { get; set; }
    }
}
