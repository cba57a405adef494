namespace App.Views
{
    using FirstFloor.ModernUI.Windows.Controls;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Threading;

    internal sealed partial class AuthenticatingDialog : ModernDialog, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts false so the constructor's assignment to true raises PropertyChanged.
        /// </summary>
        private bool _showAuthenticatingMessage = false;
        public Action OnClose;
        public event PropertyChangedEventHandler PropertyChanged;

        public AuthenticatingDialog()
        {
            InitializeComponent();
            DataContext = this;
            // The framework close button is hidden, so only the button wired to CancelButton_Click
            // dismisses this dialog.
            CloseButton.Visibility = Visibility.Hidden;
            
            this.ShowAuthenticatingMessage = true;
        }

        public bool ShowAuthenticatingMessage
        {
            get { return this._showAuthenticatingMessage; }

            set
            {
                // Assigning the current value raises no PropertyChanged.
                if (this._showAuthenticatingMessage != value)
                {
                    this._showAuthenticatingMessage = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // OnClose runs before Close so the caller can react first; a null callback is skipped.
            OnClose?.Invoke();

            Close();
        }

        protected void RaisePropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
