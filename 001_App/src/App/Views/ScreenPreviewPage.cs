using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace App.Views
{
    internal sealed class ScreenPreviewPage : UserControl, IContent, IComponentConnector
    {
        internal ScrollViewer PreviewScroller;

        internal Image PreviewImage;

        private bool _contentLoaded;

        public ScreenPreviewPage()
        {
            InitializeComponent();
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            Point position = e.GetPosition(PreviewImage);
            ScaleToScreen(ref position);
            viewModel.cub.iax((int)position.X, (int)position.Y);
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            Point position = e.GetPosition(PreviewImage);
            ScaleToScreen(ref position);
            viewModel.cub.iay((int)position.X, (int)position.Y);
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            Point position = e.GetPosition(PreviewImage);
            ScaleToScreen(ref position);
            viewModel.cub.iaz((int)position.X, (int)position.Y);
        }

        private void ScaleToScreen(ref Point position)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            uint cwd = viewModel.ScreenResolution.cwd;
            uint cwe = viewModel.ScreenResolution.cwe;
            position.X = position.X * (double)cwd / PreviewImage.ActualWidth;
            position.Y = position.Y * (double)cwd / PreviewImage.ActualWidth;
            if (position.X < 0.0)
            {
                position.X = 0.0;
            }
            if (position.Y < 0.0)
            {
                position.Y = 0.0;
            }
            if (position.X >= (double)(cwd - 1))
            {
                position.X = cwd - 1;
            }
            if (position.Y >= (double)(cwe - 1))
            {
                position.Y = cwe - 1;
            }
        }

        private void OnPreviewScrollerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScreenViewModel viewModel = (ScreenViewModel)base.DataContext;
            viewModel.ScreenContainerWidth = PreviewScroller.ActualWidth;
            viewModel.ScreenContainerHeight = PreviewScroller.ActualHeight;
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            ((ScreenViewModel)base.DataContext).cul();
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            ((ScreenViewModel)base.DataContext).cum();
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!_contentLoaded)
            {
                _contentLoaded = true;
                Uri resourceLocator = new Uri(StringResources.htg(-1781209060), UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    PreviewScroller = (ScrollViewer)target;
                    PreviewScroller.SizeChanged += OnPreviewScrollerSizeChanged;
                    break;
                case 2:
                    PreviewImage = (Image)target;
                    PreviewImage.MouseMove += OnPreviewMouseMove;
                    PreviewImage.MouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                    PreviewImage.MouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                    break;
                default:
                    _contentLoaded = true;
                    break;
            }
        }
    }
}
