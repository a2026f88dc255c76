/*
 * Builds a tabbed main screen from the view model's page list: a selection page first, then one
 * result or web panel per entry in AllPages. The pages are kept in a list that RefreshTab copies
 * into Children, and "SelectTab" messages carrying an int switch the visible tab by index.
 */
using System;
using System.Collections.Generic;
using FormsToolkit;
using My4DApp.Effect;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace My4DApp.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedMain : TabPageIcon
    {
        MainViewModel vm;
        /// <summary>
        /// Master copy of the pages; Children is rebuilt from it.
        /// </summary>
        List<Page> lstAllPages;
        public TabbedMain(MainViewModel _vm)
        {
            lstAllPages = new List<Page>();
            InitializeComponent();

            // A null argument gets a view model built with this page's Navigation.
            if (_vm == null)
                BindingContext = vm = new MainViewModel(Navigation);
            else
                BindingContext = vm = _vm;

            NavigationPage.SetHasNavigationBar(this, false);
            lstAllPages.Add(new My4DApp.Views.MainPage.MainSelection(vm));
            
            foreach (PagesDetail p in vm.AllPages)
            {
                // Only section_type "result" gets a result panel; any other value gets a web
                // panel.
                if (p.section_type == "result")
                    lstAllPages.Add(new My4DApp.Views.ResultPanel.StardardResultPanel(
                        p.type, vm, p.type, p.color, 
                        p.name, p.title_color, "", p.logo));
                else
                    lstAllPages.Add(new My4DApp.Views.ResultPanel.StandardWebPanel(
                        p.type, vm, p.type, p.color,
                        p.name, p.title_color, "", p.URL));
            }

            this.RefreshTab(0);
            // Unsubscribing first leaves one handler even when the page is built again.
            MessagingService.Current.Unsubscribe<int>("SelectTab");
            MessagingService.Current.Subscribe<int>("SelectTab", SelectTab);
        }

        /// <summary>
        /// Rotates the list so page 0 lands at position Start and becomes current; for example, 5
        /// pages with Start 2 give the order 3,4,0,1,2.
        /// </summary>
        void RefreshTab(int Start)
        {
            int i = 0;
            int j = lstAllPages.Count - Start;
            Children.Clear();
            for (int k = 0; k < Start; k++)
            {
                Children.Add(lstAllPages[j]);
                j++;
            }
            for (int k = Start; k < lstAllPages.Count; k++)
            {
                Children.Add(lstAllPages[i]);
                i++;
            }
            CurrentPage = Children[Start];
        }

        /// <summary>
        /// The tab value indexes Children directly, so an index out of range throws.
        /// </summary>
        void SelectTab(IMessagingService s, int tab)
        {
            CurrentPage = Children[tab];
        }

    }
}
