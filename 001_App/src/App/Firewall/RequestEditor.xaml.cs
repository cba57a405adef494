/*
 * Dialog for editing request credentials, whose OK button is turned into a "Send Request" button
 * driven by the credentials object.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Firewall
{
    /// <summary>
    /// Interaction logic for RequestEditor.xaml
    /// </summary>
    internal sealed partial class RequestEditor : FirstFloor.ModernUI.Windows.Controls.ModernDialog
    {
        public RequestEditor(Credentials context)
        {
            // Set before InitializeComponent so the XAML bindings resolve against the credentials
            // right away.
            DataContext = context;
            InitializeComponent();
            OkButton.Content = "Send Request";
            // The button is enabled only while CanSendRequest is true on the context.
            OkButton.SetBinding(Button.IsEnabledProperty, new System.Windows.Data.Binding("CanSendRequest") { Source = context });
            OkButton.Command = context.SendRequestCommand;
            // Besides running the send command, a click closes the dialog.
            OkButton.Click += new RoutedEventHandler(OkButton_Click);
            Buttons = new Button[] { OkButton, CancelButton };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
          this.Close();
        }
    }
}
