/*
 * Displays a web address in the Browser control: the constructor stores it and sets the page
 * title, and each appearance loads it and attaches a navigation handler that disappearing removes.
 */
using My4DApp.Views.Main;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace My4DApp.Views.ResultPanel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardWebPanel : ContentPage
    {
        MainViewModel vm;
        string URL = "";
        public StandardWebPanel()
        {
            InitializeComponent();
        }
        
		public StandardWebPanel(string Title, MainViewModel _vm, string mresultType,
                                      string BackgroundColor, string ResultTitle, string TitleColor, string TitleDisplay, string strURL)
		{
            InitializeComponent();
            // Kept until OnAppearing, which hands it to the browser.
            URL = strURL;
            //Page Title 
            base.Title = ResultTitle;
		}

		protected override void OnAppearing()
        {
            Browser.Source = URL;
            Browser.Navigated += Browser_Navigated;
			base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Pairs with the attach in OnAppearing, so repeated appearances never stack duplicate
            // handlers.
            Browser.Navigated -= Browser_Navigated;
            base.OnDisappearing();
        }

        async void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }

    }
}
