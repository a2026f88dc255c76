/*
 * Shows a Xamarin.Forms view whose XAML bindings resolve against the MainViewModel handed to its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace My4DApp.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopBar : ContentView
    {
        MainViewModel vm;

        public TopBar(MainViewModel _vm)
        {
            InitializeComponent();

            // Assigned after InitializeComponent, so the loaded XAML bindings read this view
            // model.
            BindingContext = vm = _vm;
        }
    }
}
