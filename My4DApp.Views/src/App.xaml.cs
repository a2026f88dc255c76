/*
 * Builds the app's page flow. It starts on Main inside a ResultNavigationPage and switches to the
 * tabbed home when a view model sends ShowHome. It also shows the alerts and choice sheets that
 * other code asks for through the messaging service. The lifecycle callbacks keep
 * Settings.IsForeground in step with whether the app is on screen.
 */
using System;
using FormsToolkit;
using My4DApp.Controls;
using My4DApp.Helper;
using My4DApp.Views.Main;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace My4DApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Each handler is removed before it is added, so building App again, as a recreated
            // activity does, leaves one handler per message rather than two.
            MessagingService.Current.Unsubscribe<MainViewModel>("ShowHome");
            MessagingService.Current.Subscribe<MainViewModel>("ShowHome", (s, vm) =>
            {
                MainPage = new ResultNavigationPage(new TabbedMain(vm));
            });

            MessagingService.Current.Unsubscribe<MessagingServiceAlert>("Message");
            MessagingService.Current.Subscribe<MessagingServiceAlert>("Message", async (s, alert) =>
            {
                await MainPage.DisplayAlert(alert.Title, alert.Message, alert.Cancel);
            });

            MessagingService.Current.Unsubscribe<MessagingServiceChoice>("Choice");
            MessagingService.Current.Subscribe<MessagingServiceChoice>("Choice", async (s, choice) =>
            {
                var pick = await MainPage.DisplayActionSheet(choice.Title, "Cancel", null, choice.Items);
                // OnCompleted may be null, and then no one is told the pick.
                choice.OnCompleted?.Invoke(pick);
            });

            // Main starts with a null argument; a later ShowHome replaces this whole page.
            MainPage = new ResultNavigationPage(new Main(null));
        }

        protected override void OnStart()
        {
            Settings.Current.IsForeground = true;
        }

        protected override void OnSleep()
        {
            Settings.Current.IsForeground = false;
        }

        protected override void OnResume()
        {
            Settings.Current.IsForeground = true;
            // A new ResID ends the polling chain started before the sleep; StartTimer begins one anew.
            Settings.Current.ResID = Guid.NewGuid().ToString();
            MessagingService.Current.SendMessage("StartTimer");
        }
    }
}
