namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// A page of the domain's settings (MainWindow.detailPanel). It shares its view model with
    /// DomainPage, so both show one state; the view model is its data context.
    /// </summary>
    internal sealed partial class OptionsPage : UserControl
    {
        public OptionsPage(DomainSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
