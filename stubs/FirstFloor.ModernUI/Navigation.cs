// Stand-in for FirstFloor.ModernUI (FirstFloor.ModernUI.Windows and .Windows.Navigation), with the members
// this project calls: the page interface a ModernFrame calls while it navigates, the content loader a window or
// tab can be given, and the navigation event arguments.
using System;
using System.Threading;
using System.Threading.Tasks;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows
{
    /// <summary>Implemented by pages that want to hear about the navigation of the frame that shows them.</summary>
    public interface IContent
    {
        void OnFragmentNavigation(FragmentNavigationEventArgs e);
        void OnNavigatedFrom(NavigationEventArgs e);
        void OnNavigatedTo(NavigationEventArgs e);
        void OnNavigatingFrom(NavigatingCancelEventArgs e);
    }

    /// <summary>Loads the content for a URI; a frame without one uses Application.LoadComponent.</summary>
    public interface IContentLoader
    {
        Task<object> LoadContentAsync(Uri uri, CancellationToken cancellationToken);
    }
}

namespace FirstFloor.ModernUI.Windows.Navigation
{
    public enum NavigationType
    {
        New,
        Back
    }

    public class NavigationBaseEventArgs : EventArgs
    {
        public ModernFrame Frame { get; internal set; }
        public Uri Source { get; internal set; }
    }

    public class NavigationEventArgs : NavigationBaseEventArgs
    {
        public NavigationType NavigationType { get; internal set; }
        public object Content { get; internal set; }
    }

    public class NavigatingCancelEventArgs : NavigationBaseEventArgs
    {
        public NavigationType NavigationType { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class FragmentNavigationEventArgs : EventArgs
    {
        public string Fragment { get; internal set; }
    }
}
