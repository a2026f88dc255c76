/*
 * Wraps a page in a navigation page that copies the root's title and icon and colors the bar by
 * platform. Every constructor runs Init first, so the color given to the two-argument form
 * replaces the default bar background.
 */
using Xamarin.Forms;

namespace My4DApp.Controls
{
  public class ResultNavigationPage : NavigationPage
  {
    public ResultNavigationPage(Page root)
        : base(root)
    {
      this.Init();

      this.Title = root.Title;
      this.Icon = root.Icon;
    }

    public ResultNavigationPage(Page root, Color color)
      : base(root)
    {
      this.Init();

      this.Title = root.Title;
      this.Icon = root.Icon;
      this.BarBackgroundColor = color;
    }

    public ResultNavigationPage()
    {
      this.Init();
    }

    private void Init()
    {
      if (Device.OS == TargetPlatform.iOS)
      {
        this.BarBackgroundColor = Color.FromHex("FAFAFA");
      }
      else
      {
        // Other platforms take the bar colors from the application resources "Primary" and
        // "NavigationText", which must exist and hold Color values.
        this.BarBackgroundColor = (Color)Application.Current.Resources["Primary"];
        this.BarTextColor = (Color)Application.Current.Resources["NavigationText"];
      }
    }
  }
}
