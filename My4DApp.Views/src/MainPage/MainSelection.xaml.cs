/*
 * Tab page that binds to a shared view model and, when shown, has the view model set up selection
 * data only if it has no game pairs yet.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using My4DApp.Views.Main;

namespace My4DApp.Views.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainSelection : ContentPage
    {

        MainViewModel vm;
        public MainSelection(MainViewModel _vm)
        {
            InitializeComponent();
            // Set Tab Icon
            IconImageSource = "menu_grid.png";
            BindingContext = vm = _vm;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Returning to the tab skips setup once pairs exist, so they aren't rebuilt.
            if (vm.GamePairs == null)
            {
                vm.SetupSelection();
            }
        }

    }
}
