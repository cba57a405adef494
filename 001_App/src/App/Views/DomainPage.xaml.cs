namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// A page of the domain's settings (MainWindow.contentListView). It shares its view model with
    /// OptionsPage, so both show one state; the view model is its data context.
    /// </summary>
    internal sealed partial class DomainPage : UserControl
    {
        public DomainPage(DomainSettingsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
