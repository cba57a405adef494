using System;
using System.Windows.Threading;
using FirstFloor.ModernUI.Presentation;
using System.Threading.Tasks;
using App.Network;
// The window whose page is swapped for the wait page and back (its ContentSource): a ModernWindow, as the
// router configurator's MainWindow is.
using ContentControl = FirstFloor.ModernUI.Windows.Controls.ModernWindow;

/// <summary>
/// Swaps the content to a wait page and restores the previous page on Refresh. The flag and fields
/// are written on the dispatcher thread but read from any thread without locking.
/// </summary>
internal sealed class WebPageLoader : IBrowserHost
{
    private bool  _NavigateFlags;

    private System.Uri                _curlock;

    private string                 _curURL;

    private Action                     _curaction;
    private readonly ContentControl _Content;

    public WebPageLoader(ContentControl source)
    {
        _Content = source;
    }

    /// <summary>
    /// Shows the wait page and keeps the action to run when loading is closed.
    /// </summary>
    /// <param name="action"></param>
    public void Dispatch(Action action = null)
    {
        // Runs synchronously on the dispatcher thread, so the wait page is set up before Dispatch
        // returns.
        _Content.Dispatcher.Invoke((Action)(() =>
            {

                _NavigateFlags = true;
                _curlock = _Content.ContentSource;

                _curaction = action;
                _Content.ContentSource = new System.Uri("/Views/PleaseWaitPage.xaml", System.UriKind.Relative);
            }));
    }

    /// <summary>
    /// Checks if page navigate in progress.
    /// </summary>
    /// <returns></returns>
    public bool IsBusyNavigate()
    {
        return this._NavigateFlags;
    }

    /// <summary>
    /// Checks if current uri is equal to the supplied one.
    /// </summary>
    /// <param name="uri"></param>
    /// <returns></returns>
    public bool IsSourceUri(System.Uri uri)
    {
        // Returns false when no page is saved, such as before Dispatch or after Close.
        return (_curlock != null && uri.ToString() == _curlock.ToString());
    }

    bool IBrowserHost.IsOpen() => IsBusyNavigate();

    bool IBrowserHost.CanNavigate(Uri uri) => IsSourceUri(uri);

    /// <summary>
    /// The saved action runs on the thread pool, not the UI thread, so it must marshal any UI work
    /// itself. Faults are only logged.
    /// </summary>
    public void Close()
    {
        _NavigateFlags = false;
        _curURL = null;
        _curlock = null;
        if (_curaction != null)
        {
            System.Threading.Tasks.Task.Run(_curaction).ContinueWith(task =>
            {
                if (task.IsFaulted || task.IsCanceled)
                {
                    var messages = task.Exception != null ? string.Join("\n", task.Exception.InnerExceptions) : string.Empty;
                    Logger.Error("Action unsucessful with exception:" + messages );
                }
            }
                );
            _curaction = null;
        }
    }

    /// <summary>
    /// Sets source page URL.
    /// </summary>
    /// <param name="url"></param>
    public void Navigate(string url)
    {
        _curURL = url;
    }

    /// <summary>
    /// Check if supplied URL is equal to source.
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public bool TryOpen(string url)
    {
        return url == _curURL;
    }

    public void Refresh()
    {
        // Does nothing unless a wait page was shown and not yet closed.
        if (_NavigateFlags != true) return;
        _Content.Dispatcher.BeginInvoke((Action)(() =>
        {
            _Content.ContentSource = _curlock;
        }));
    }
}
