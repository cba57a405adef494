/*
 * A WPF modern dialog that collects a user name, an email and a new password typed twice, and
 * enables OK only when all fields pass their checks. The dialog is its own DataContext, so
 * bindings read ErrorMessage and MustChangePasswordNextLogin and follow them through
 * PropertyChanged. Every change handler re-runs ValidatePasswordFields. The text and focus
 * handlers turn a single box red or restore its default border, and set or clear ErrorMessage, so
 * the handler that ran last decides the message shown.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;

namespace App
{
 /// <summary>
 /// Interaction logic for ChangePasswordDialog.xaml
 /// </summary>
 internal sealed partial class ChangePasswordDialog : ModernDialog, INotifyPropertyChanged
 {
  private Brush validBrush;
  private Brush invalidBrush;
  private bool mustChangePasswordNextLogin = false;

  public ChangePasswordDialog()
  {
   // DataContext is set before InitializeComponent, so bindings resolve against this dialog as
   // soon as they are created.
   this.DataContext = this;
   this.InitializeComponent();

   this.Buttons = new List<System.Windows.Controls.Button>() { this.OkButton, this.CancelButton };

   // The default border is captured after InitializeComponent has created UserNameBox, so valid
   // fields can be reset to the theme's original brush.
   this.validBrush = this.UserNameBox.BorderBrush;
   this.invalidBrush = new SolidColorBrush(Colors.Red);

   // OK stays disabled until ValidatePasswordFields first finds every field acceptable.
   this.OkButton.IsEnabled = false;
   this.UserNameBox.MaxLength = 90;

   this.UserNameBox.Focus();
   // Going through the property setter raises PropertyChanged for the value copied from the
   // current domain properties.
   this.MustChangePasswordNextLogin = ControlCenterApp.Manager.CurrentDomainProperties.MustChangePasswordNextLogin;
  }

  public string ErrorMessage { get { return this.errorMessage; } set { this.errorMessage = value; RaisePropertyChanged("ErrorMessage"); } }

  public bool MustChangePasswordNextLogin
  {
   get { return this.mustChangePasswordNextLogin; }
   set
   {
    // When the value is unchanged, the setter returns without raising PropertyChanged.
    if (this.mustChangePasswordNextLogin == value)
     return;
    this.mustChangePasswordNextLogin = value;
    RaisePropertyChanged("MustChangePasswordNextLogin");
   }
  }

  private string errorMessage = string.Empty;

  private void UserNameChanged(object sender, RoutedEventArgs e)
  {
   this.ValidatePasswordFields();
  }

  private void EmailChanged(object sender, RoutedEventArgs e)
  {
   this.ValidatePasswordFields();
  }

  private void NewPasswordChanged(object sender, RoutedEventArgs e)
  {
   this.ValidatePasswordFields();
  }

  private void NewPasswordConfirmedChanged(object sender, RoutedEventArgs e)
  {
   this.ValidatePasswordFields();

   // For example, "abcdefgh" against "abcdefg" marks the confirm box red.
   if (NewPasswordBox.Password != ConfirmPasswordBox.Password)
   {
    this.ConfirmPasswordBox.BorderBrush = this.invalidBrush;
    this.ErrorMessage = "Parool ei kattu";
   }
   else
   {
    this.ConfirmPasswordBox.BorderBrush = this.validBrush;
    this.ErrorMessage = string.Empty;
   }
  }

  private void ValidatePasswordFields()
  {
   // A user name of "bob" with a 7-character password keeps OK disabled. Eight matching characters
   // and an email accepted by TestEmail enable it.
   this.OkButton.IsEnabled =
    !(string.IsNullOrWhiteSpace(this.UserNameBox.Text) ||
    string.IsNullOrWhiteSpace(this.NewPasswordBox.Password) ||
    this.NewPasswordBox.Password.Length < 8 ||
    this.NewPasswordBox.Password != this.ConfirmPasswordBox.Password ||
    !InputValidators.TestEmail(EmailBox.Text));
  }

  private void SystemUserTextChanged(object sender, RoutedEventArgs e)
  {
   if (string.IsNullOrWhiteSpace(this.UserNameBox.Text))
   {
    this.UserNameBox.BorderBrush = this.invalidBrush;
    this.ErrorMessage = "Kasutajanimi on nõutav";
   }
   else
   {
    this.UserNameBox.BorderBrush = this.validBrush;
    this.ErrorMessage = string.Empty;
   }
  }

  private void EmailGotFocus(object sender, RoutedEventArgs e)
  {
   if (!InputValidators.TestEmail(EmailBox.Text))
   {
    this.EmailBox.BorderBrush = this.invalidBrush;
    this.ErrorMessage = "Lubatud on ainult 7-BT või ASCII tähestikul põhinevad sümbolid.";
   }
   else
   {
    this.EmailBox.BorderBrush = this.validBrush;
    this.ErrorMessage = string.Empty;
   }
  }

  private void PasswordGotFocus(object sender, RoutedEventArgs e)
  {
   // This uses the same 8-character minimum as ValidatePasswordFields.
   if (this.NewPasswordBox.Password.Length < 8)
   {
    this.NewPasswordBox.BorderBrush = this.invalidBrush;
    this.ErrorMessage = string.Format("Paroolis peab olema {0} või enam tähemärki", 8);
   }
   else
   {
    this.NewPasswordBox.BorderBrush = this.validBrush;
    this.ErrorMessage = string.Empty;
   }
  }

  #region INotifyPropertyChanged

  public event PropertyChangedEventHandler PropertyChanged;

  protected void RaisePropertyChanged(string propertyName)
  {
   // With no subscribers, no event args are created.
   if (this.PropertyChanged == null)
    return;
   this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
  }

  #endregion INotifyPropertyChanged
 }
}
