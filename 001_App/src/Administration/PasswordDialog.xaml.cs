using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FirstFloor.ModernUI.Windows.Controls;

namespace Administration
{
  internal sealed partial class PasswordDialog : ModernDialog
  {
    /// <summary>
    /// Held from the click until the server answers, so only a confirmed password is recorded as
    /// the last one.
    /// </summary>
    private string _UserPassword;

    public PasswordDialog()
    {
      // Buttons are wired before InitializeComponent, so the binding to PasswordSource is set only
      // after that control exists.
      Buttons = new Button[] { OkButton, CancelButton };

      // With no command attached, the click handler alone decides what OK does.
      OkButton.Command = null;
      OkButton.IsEnabled = false;
      OkButton.Click += OkButton_Click;
      // Cancelling reconnects to the server.
      CancelButton.Click += delegate { MainApplication.Manager.ConnectToServer(); };

      InitializeComponent();

      MainApplication.Manager.AddStatusChangedHandler(Msg_UserCheck);
      var b = new Binding("IsOkEnabled") { Source = PasswordSource };
      // OK stays disabled until the password view reports IsOkEnabled.
      OkButton.SetBinding(IsEnabledProperty, b);
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      var vmd = new AuthRequest
                  {
                    UserName = MainApplication.Manager.UserName,
                    Info = PasswordSource.Password
                  };
      MainApplication.Manager.SendToServer(MessageCode.REQ_CHECKUSER, vmd);
      _UserPassword = PasswordSource.Password;
      // Handled keeps the dialog open; it closes only when the server confirms the password.
      e.Handled = true;
    }

    /// <summary>
    /// Every status message reaches this handler, so anything other than ANS_CHECKUSER is ignored.
    /// </summary>
    private void Msg_UserCheck(object sender, MessageEventArgs e)
    {
      var vmd = e.MsgData;
      var id = vmd.Header.ValueID;
      if (id != MessageCode.ANS_CHECKUSER) return;

      var scvmd = BinaryMessageReader.ReadValues<ConnectResponse>(vmd.Payload);
      if (scvmd.Result == ConnectStatus.Success)
      {
        // Close is queued on the dispatcher because this handler may run off the UI thread.
        DispatcherHelper.GetDispatcher().BeginInvoke(new Action(Close), null);
        MainApplication.Manager.AddLastUserPassword(_UserPassword);
      }
      else if (scvmd.Result == ConnectStatus.PasswordWrong)
        MainApplication.ActiveWindow.MyShowMessage(StringLoader.GetString("Caption_PasswordWrong"), MessageBoxImage.Error);
      else if (scvmd.Result == ConnectStatus.MaxClientCount)
        MainApplication.ActiveWindow.MyShowMessage(StringLoader.GetString("Caption_MaxClientCount") + SystemInfo.GetMaxClientCount(),
                                MessageBoxImage.Error);
      else
        MainApplication.ActiveWindow.MyShowMessage(StringLoader.GetString("Caption_NoUserSignedOn"),MessageBoxImage.Error);
    }

    /// <summary>
    /// Unsubscribing here stops a closed dialog from handling later answers.
    /// </summary>
    private void Dialog_Closing(object sender, CancelEventArgs e)
    {
      MainApplication.Manager.RemoveStatusChangedHandler(Msg_UserCheck);
    }
  }
}
