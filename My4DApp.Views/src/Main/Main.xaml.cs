/*
 * Hosts five result panels as tabs of a tabbed page whose tab bar sits at the bottom on Android,
 * and all five share one MainViewModel. The constructor builds the panels into a list, and
 * RefreshTab copies that list into Children in rotated order; the two overrides then write the
 * selected tab's position into the view model, and each appearance asks it to load all pages.
 */
namespace My4DApp.Views.Main
{
    using FormsToolkit;
    using Models;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    public class Main : Xamarin.Forms.TabbedPage
    {
        /// <summary>
        /// Shared by every panel and used as the binding context; built here with this page's
        /// Navigation when the caller passes null.
        /// </summary>
        private MainViewModel vm;
        private List<Page> lstAllPages;

        public Main(MainViewModel _vm)
        {
            lstAllPages = new List<Page>();
            if (_vm == null)
            {
                BindingContext = vm = new MainViewModel(Navigation);
            }
            else
            {
                BindingContext = vm = _vm;
            }

            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            NavigationPage.SetHasNavigationBar(this, false);

            lstAllPages.Add(new ResultPanel.StardardResultPanel("M", vm, ResultType.M.ToString(), "#FFFF00", "Magnum 万能", "#222", "", ""));
            lstAllPages.Add(new ResultPanel.StardardResultPanel("PMP", vm, ResultType.PMP.ToString(), "#000080", "Da Ma Cai 大马彩", "#FFF", "", ""));
            lstAllPages.Add(new ResultPanel.StardardResultPanel("ST", vm, ResultType.ST.ToString(), "#AD0006", "TOTO 多多", "#FFF", "", ""));
            lstAllPages.Add(new ResultPanel.StardardResultPanel("SG", vm, ResultType.SG.ToString(), "#0098E6", "Singapore 4D", "#FFF", "", ""));
            lstAllPages.Add(new ResultPanel.StardardResultPanel("GP23", vm, ResultType.GP23_1.ToString(), "#0098E6", "GP23 Lotto (1)", "#FFF", "", ""));
            // Start 0 keeps the list order and selects the first panel.
            RefreshTab(0);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so coming back to the page loads
            // again.
            await vm.ExecuteLoadAllPageAsync();
        }

        /// <summary>
        /// Puts the last Start panels first and the rest after them, then selects the list's first
        /// panel: with five panels and Start 2 the order is 3, 4, 0, 1, 2, and Children[2] is panel
        /// 0. Start must lie from 0 to one less than the panel count.
        /// </summary>
        private void RefreshTab(int Start)
        {
            int headIndex = 0;
            int tailIndex = lstAllPages.Count - Start;

            Children.Clear();

            for (int i = 0; i < Start; i++)
            {
                Children.Add(lstAllPages[tailIndex]);
                tailIndex++;
            }
            for (int i = Start; i < lstAllPages.Count; i++)
            {
                Children.Add(lstAllPages[headIndex]);
                headIndex++;

            }

            CurrentPage = Children[Start];
        }

        protected override void OnCurrentPageChanged()
        {
            // Counts up to the current page; if it is not among Children, vm.CurrentPage keeps its
            // old value.
            int i = 0;
            foreach (Page p in Children)
            {
                if (p == CurrentPage)
                {
                    vm.CurrentPage = i;
                    break;
                }
                i++;
            }
            base.OnCurrentPageChanged();
        }

        protected override void OnTabIndexPropertyChanged(int oldValue, int newValue)
        {
            // The tab index is the keyboard focus order, not a tab, so the view model keeps the
            // selected tab's position.
            vm.CurrentPage = Children.IndexOf(CurrentPage);
            base.OnTabIndexPropertyChanged(oldValue, newValue);
        }
    }
}
