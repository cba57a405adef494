using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Views
{
    internal sealed partial class IpAddressDialog : ModernDialog
    {
        private readonly IpAddressViewModel viewModel;

        public IpAddressDialog(IpAddressViewModel item)
        {
            viewModel = item;
            // DataContext is set before InitializeComponent so the hosted view binds to this view
            // model from the first load.
            base.DataContext = item;
            InitializeComponent();
            base.OkButton.Content = StringTable.Get(739786747);
            base.Buttons = new Button[2] { base.OkButton, base.CancelButton };

            // Binding the OK button's IsEnabled to the view model keeps it disabled until the view
            // model reports the input as acceptable.
            Binding binding = new Binding(StringTable.Get(739786726));
            binding.Source = item;
            base.OkButton.SetBinding(UIElement.IsEnabledProperty, binding);
        }
    }
}
