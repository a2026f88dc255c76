/*
 * Binds the page to a view model it creates once, and points the AllResults list at that view
 * model's AllResultPanel whenever AllResultPanel or Refresh is reported changed. The handler is
 * attached only while the page is shown, and a first appearance with no panel yet asks the view
 * model to load one.
 */
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace My4DApp.Views.MainPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageNew : ContentPage
    {
        MainPageNewViewModel vm;

        public MainPageNew()
        {
            InitializeComponent();
            BindingContext = vm = new MainPageNewViewModel();
        }
        protected override void OnAppearing()
        {
            // Subscribing before RefreshView lets the handler catch any change notice raised
            // during that load.
            vm.PropertyChanged += Vm_PropertyChanged;
            if (vm.AllResultPanel == null)
            {
                vm.RefreshView();
            }
            base.OnAppearing();
        }

        void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(vm.AllResultPanel))
            {
                // Setting null first makes the list reload even when the same collection instance
                // is assigned again.
                AllResults.ItemsSource = null;
                AllResults.ItemsSource = vm.AllResultPanel;
                
            }
            if (e.PropertyName == nameof(vm.Refresh))
            {
                AllResults.ItemsSource = null;
                AllResults.ItemsSource = vm.AllResultPanel;
            }
        }

        protected override void OnDisappearing()
        {
            vm.PropertyChanged -= Vm_PropertyChanged;
            base.OnDisappearing();
        }
    }
}
