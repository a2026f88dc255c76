// Stand-in for the XamEffects package, which the package registry does not serve: the border view
// and the attached properties the XAML sets. A view given Commands.Tap runs that command with
// Commands.TapParameter when it is tapped; TouchEffect.Color is kept for a renderer to read.
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    public class BorderView : ContentView
    {
        public double BorderWidth { get; set; }
        public double CornerRadius { get; set; }
        public Color BorderColor { get; set; }
    }

    public static class Commands
    {
        public static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null, propertyChanged: OnTapChanged);

        public static readonly BindableProperty TapParameterProperty =
            BindableProperty.CreateAttached("TapParameter", typeof(object), typeof(Commands), null);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);
        public static void SetTap(BindableObject view, ICommand value) => view.SetValue(TapProperty, value);
        public static object GetTapParameter(BindableObject view) => view.GetValue(TapParameterProperty);
        public static void SetTapParameter(BindableObject view, object value) => view.SetValue(TapParameterProperty, value);

        static void OnTapChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != null || !(bindable is View view))
                return;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => GetTap(view)?.Execute(GetTapParameter(view));
            view.GestureRecognizers.Add(tap);
        }
    }

    public static class TouchEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(TouchEffect), Color.Default);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
    }
}
