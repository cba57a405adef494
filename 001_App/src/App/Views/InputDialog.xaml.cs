using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Views
{
    internal sealed partial class InputDialog : ModernDialog
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="InputDialog"/> class.
        /// </summary>
        public InputDialog()
        {

            // define the dialog buttons
            var buttons = new List<Button>
            {
                OkButton,
                CancelButton
            };

            ////////////////////
            // Disable the OK button until the user has entered a valid value
            ////////////////////

            OkButton.IsEnabled = false;

            // The buttons list is assigned before InitializeComponent, so the dialog's own button
            // row is set up before the hosted view exists.
            Buttons = buttons;

            InitializeComponent();

            // setup up the OK button to be enabled/disable based on the validity of the hosted input view
            Binding binding = new Binding("IsValid");
            // The OK button tracks IsValid on the hosted PromptInputControl, which replaces the
            // IsEnabled = false set above.
            binding.Source = HostView;
            OkButton.SetBinding(Button.IsEnabledProperty, binding);

            ////////////////////
            // Change the tab order so the input text box is selected first
            ////////////////////
            HostView.ValueTextBox.TabIndex = 1;
            // Tab order is input box 1, OK 2, Cancel 3, so typing starts in the box and Tab moves
            // on to OK.
            OkButton.TabIndex = 2;
            CancelButton.TabIndex = 3;

            HostView.ValueTextBox.Focus();
        }
    }
}
