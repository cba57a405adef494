using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
    /// <summary>
    /// The base of the shell's pages: a control that a ModernFrame shows and tells about its
    /// navigation. A page overrides the steps it reacts to; the others do nothing.
    /// </summary>
    internal abstract class PageBase : UserControl, IContent
    {
        public virtual void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        public virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        public virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }
}
