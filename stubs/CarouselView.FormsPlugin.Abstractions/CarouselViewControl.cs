// Stand-in for the CarouselView.FormsPlugin package, which the package registry does not serve:
// the carousel control on Xamarin.Forms' own CarouselView, with the indicator setting the XAML sets.
namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : Xamarin.Forms.CarouselView
    {
        public bool ShowIndicators { get; set; }
    }
}
