/*
 * Android entry point: on creation it starts Xamarin.Forms with this activity, then loads the
 * shared App as the activity's content.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace My4DApp.Droid
{
    [Activity(Label = "My4DApp", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
