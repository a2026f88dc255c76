/*
 * Base view model that adds the page's INavigation, fixed at construction, to MvvmHelpers'
 * BaseViewModel.
 */
using MvvmHelpers;
using Xamarin.Forms;

namespace My4DApp.ViewModels
{
    public class ViewModelBase : BaseViewModel
    {
        protected INavigation Navigation { get; }

        public ViewModelBase(INavigation navigation)
        {
            Navigation = navigation;
        }
    }
}
