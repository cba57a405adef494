/*
 * Exposes a reconnect command and a bindable IsReconnecting flag. Reconnect starts one attempt
 * through the connection and keeps a pending TaskCompletionSource. The handlers passed to
 * connection.e and connection.y end that attempt with false or true, then clear the source and the
 * flag. While a source is pending, further Reconnect calls return at once.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

#nullable enable
internal class ReconnectViewModel : INotifyPropertyChanged
{
  private RelayCommand? reconnectCommand;
  private bool isReconnecting;
  private TaskCompletionSource<bool>? reconnectCompletion;
  private readonly Connection connection;

  public ReconnectViewModel(Connection connection)
  {
    connection.e(new EventHandler(this.HandleConnectionClosed));
    connection.y(new EventHandler((sender, args) => this.CompleteReconnect(true)));
    this.connection = connection;
  }

  public ICommand ReconnectCommand
  {
    get
    {
      // Created on first read and then reused. Its can-execute check always returns true, so the
      // guard against overlapping attempts sits in Reconnect.
      return this.reconnectCommand ?? (this.reconnectCommand = new RelayCommand(parameter => this.Reconnect(), parameter => true));
    }
  }

  public bool IsReconnecting
  {
    get => this.isReconnecting;
    set
    {
      if (this.isReconnecting == value)
        return;
      this.isReconnecting = value;
      this.OnPropertyChanged(StringResolver.fgm(1213855879));
    }
  }

  protected void HandleConnectionClosed(object? sender, EventArgs args) => this.CompleteReconnect(false);

  private async void Reconnect()
  {
    if (this.reconnectCompletion != null)
      return;
    this.reconnectCompletion = new TaskCompletionSource<bool>();
    this.IsReconnecting = true;
    this.connection.z();
    await this.reconnectCompletion.Task;
  }

  private void CompleteReconnect(bool connected)
  {
    if (this.reconnectCompletion == null)
      return;
    this.reconnectCompletion.SetResult(connected);
    // Cleared after SetResult so that a later event arriving with no pending attempt returns at
    // the null check rather than setting the result a second time, which would throw.
    this.reconnectCompletion = null;
    this.IsReconnecting = false;
  }

  public event PropertyChangedEventHandler? PropertyChanged;

  protected void OnPropertyChanged(string propertyName)
  {
    PropertyChangedEventHandler? changedEventHandler = this.PropertyChanged;
    if (changedEventHandler == null)
      return;
    changedEventHandler(this, new PropertyChangedEventArgs(propertyName));
  }
}
