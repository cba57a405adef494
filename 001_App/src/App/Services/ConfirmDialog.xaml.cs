/*
 * Confirmation dialog whose OK button is enabled only while the hosted view reports IsValid, with
 * keyboard focus and tab order starting at view.kox.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Data;
namespace App.Services {
    internal sealed partial class ConfirmDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog {
        public ConfirmDialog() {
            System.Collections.Generic.List<System.Windows.Controls.Button> buttons = new System.Collections.Generic.List<System.Windows.Controls.Button>();
            buttons.Add(OkButton);
            buttons.Add(CancelButton);
            OkButton.IsEnabled = false;
            Buttons = buttons;
            InitializeComponent();
            // The binding is set after InitializeComponent and replaces the local false set above,
            // so from here on OK follows the view's IsValid value.
            System.Windows.Data.Binding b = new System.Windows.Data.Binding("IsValid");
            b.Source = view;
            OkButton.SetBinding(System.Windows.UIElement.IsEnabledProperty, b);
            // Tab order runs kox, then OK, then Cancel, and kox takes the initial focus.
            view.kox.TabIndex = 1;
            OkButton.TabIndex = 2;
            CancelButton.TabIndex = 3;
            view.kox.Focus();
        }
    }
}
