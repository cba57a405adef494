// Stand-in for FirstFloor.ModernUI's ModernFrame (FirstFloor.ModernUI.Windows.Controls), with the members
// this project calls: a content control that shows the page its Source names, tells the pages (IContent) about
// the navigation, and keeps a history that callers clear.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(Uri), typeof(ModernFrame),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSourceChanged));

        private readonly Stack<Uri> history = new Stack<Uri>();
        private bool reverting;

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>Loads the pages; when it is not set, Application.LoadComponent loads them. Inherited, so the
        /// loader of a ModernWindow reaches the frame of its template.</summary>
        public static readonly DependencyProperty ContentLoaderProperty = DependencyProperty.RegisterAttached(
            nameof(ContentLoader), typeof(IContentLoader), typeof(ModernFrame),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public IContentLoader ContentLoader
        {
            get { return (IContentLoader)GetValue(ContentLoaderProperty); }
            set { SetValue(ContentLoaderProperty, value); }
        }

        public void ClearHistory() => history.Clear();

        private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var frame = (ModernFrame)o;
            if (!frame.reverting) frame.Navigate((Uri)e.OldValue, (Uri)e.NewValue);
        }

        private async void Navigate(Uri oldSource, Uri newSource)
        {
            var navigating = new NavigatingCancelEventArgs { Frame = this, Source = newSource, NavigationType = NavigationType.New };
            (Content as IContent)?.OnNavigatingFrom(navigating);
            if (navigating.Cancel)
            {
                reverting = true;
                Source = oldSource;
                reverting = false;
                return;
            }

            object content = null;
            if (newSource != null)
            {
                // The page is the part before the fragment ("#name").
                var page = new Uri(newSource.OriginalString.Split('#')[0], newSource.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
                content = ContentLoader != null
                    ? await ContentLoader.LoadContentAsync(page, CancellationToken.None)
                    : Application.LoadComponent(page);
            }
            if (oldSource != null) history.Push(oldSource);

            var navigated = new NavigationEventArgs { Frame = this, Source = newSource, NavigationType = NavigationType.New, Content = content };
            (Content as IContent)?.OnNavigatedFrom(navigated);
            Content = content;
            (content as IContent)?.OnNavigatedTo(navigated);
            int hash = newSource == null ? -1 : newSource.OriginalString.IndexOf('#');
            if (hash >= 0)
            {
                (content as IContent)?.OnFragmentNavigation(new FragmentNavigationEventArgs { Fragment = newSource.OriginalString.Substring(hash + 1) });
            }
        }
    }

    /// <summary>A tab page host; the callers give it only a content loader and a source, so it shows that page.</summary>
    public class ModernTab : ModernFrame
    {
    }
}
