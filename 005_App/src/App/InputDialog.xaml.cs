/*
 * Modal text-input dialog: Prompt builds it with the prompt, tip, starting text and button
 * captions, shows it modally, and copies the edited text back into the ref argument only when the
 * user confirmed. Confirm and cancel clicks record the outcome in a private flag before closing,
 * and GetAccepted reads that flag after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// InputDialog.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class InputDialog : Window
    {
        private bool result = false;

        public InputDialog(string action, string tip, string inputText, string okCaption, string cancelCaption)
        {
            InitializeComponent();

            PromptText.Text = action;
            LabelText.Text = tip;
            InputBox.Text = inputText;
            if (!string.IsNullOrWhiteSpace(inputText))
            {
                // Prefilled text is selected so that typing replaces it.
                InputBox.SelectAll();
            }

            // Confirm starts disabled even with prefilled text; InputBox_TextChanged enables it
            // only for non-whitespace text, and IsDefault lets Enter trigger it once enabled.
            ConfirmButton.IsEnabled = false;
            ConfirmButton.IsDefault = true;

            ConfirmButton.Content = okCaption;
            CancelButton.Content = cancelCaption;

            InputBox.Focus();

            ConfirmButton.Click += delegate { result = true; Close(); };
            CancelButton.Click += delegate { result = false; Close(); };
        }

        public bool GetAccepted()
        {
            return result;
        }

        private void SetResult(bool result)
        {
            this.result = result;
        }

        public string GetValue()
        {
            return InputBox.Text;
        }

        public static bool Prompt(string action, string tip, ref string inputText, string okCaption, string cancelCaption)
        {
            InputDialog window = new InputDialog(action, tip, inputText, okCaption, cancelCaption);
            window.ShowDialog();

            if (window.GetAccepted())
            {
                // On cancel or close the caller's string is left as it was.
                inputText = window.GetValue();
            }

            return window.GetAccepted();
        }

        private void InputBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ConfirmButton.IsEnabled = !string.IsNullOrWhiteSpace(InputBox.Text);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            SetResult(false);
            Close();
        }
    }
}
