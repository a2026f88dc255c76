using Xamarin.Forms;

namespace My4DApp.Effect
{
    /// <summary>
    /// A tabbed page whose tabs show an icon above their title; TabPageIconRenderer draws it on Android.
    /// </summary>
    public class TabPageIcon : TabbedPage
    {
    }
}
