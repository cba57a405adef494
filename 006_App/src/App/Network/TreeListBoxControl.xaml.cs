/*
 * Code-behind for MainView that creates its own AppearanceSettings instance and makes it the
 * view's data context.
 */
using System.Windows.Controls;
using System.Windows;

namespace App.Network
{
    internal sealed partial class MainView : UserControl
    {
        private AppearanceSettings Binding;

        public AppearanceSettings GetViewModel()
        {
            return Binding;
        }

        private void setViewModel(AppearanceSettings binding)
        {
            Binding = binding;
        }

        public MainView()
        {
            InitializeComponent();
            setViewModel(new AppearanceSettings());

            // Runs after InitializeComponent so the loaded XAML elements inherit this instance as
            // their binding source.
            DataContext = GetViewModel();
        }
    }
}
