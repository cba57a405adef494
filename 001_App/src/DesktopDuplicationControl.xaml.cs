/*
 * Wraps a native screen-capture connection. Start builds a Bgr24 WriteableBitmap and a native
 * handle from the connection parameters, registers this object for native callbacks and queues the
 * connect call on a thread-pool thread. The native side then calls the On* methods, which read
 * their data back through the handle and pass it to the matching delegate in CaptureCallbacks;
 * frame updates are copied into the bitmap on the receiving window's dispatcher. Send* methods
 * forward input only while the handle is open, and _CleanUp lets teardown run at most once per
 * Start.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using App.Views;

internal sealed class CaptureSession : CaptureBase
{
    /// <summary>
    /// Delegates the session raises; they are invoked without null checks, so each one the session
    /// reaches must be assigned.
    /// </summary>
    public struct CaptureCallbacks 
    {
        public StatusHandler OnStatus;
        public PageInfoHandler OnPageInfo;
        public CompletedHandler OnCompleted;
        public FrameHandler OnFrame;
        public ErrorHandler OnError;
        public TitleHandler OnTitle;
        public IdleHandler OnIdle;
        
        public void Initialize()
        {
        }

        internal delegate void TitleHandler(String title);
        internal delegate void FrameHandler(BitmapSource image);
        internal delegate void IdleHandler();
        internal delegate void PageInfoHandler(String ipcState, String passwordStatus, String status);
        internal delegate void ErrorHandler(String message);
        internal delegate void CompletedHandler();
        internal delegate void StatusHandler(String status);
    };

    /// <summary>
    /// The struct is copied into _events, so later changes to the caller's copy do not reach the
    /// session.
    /// </summary>
    public CaptureSession(CaptureCallbacks callbacks)
    {
        _events = callbacks;
        _events.Initialize();
    }

    /// <summary>
    /// Must run before any Send* call or callback, since it sets the handle, bitmap and frame size
    /// the rest of the class reads; the bitmap is 3 bytes per pixel, matching the copy in
    /// _UpdateBitmapImage.
    /// </summary>
    public void Start(DeviceWindow receive, String hostname, uint port, String key, uint width, uint height, String sslVersion, String sslCipherSuite)
    {
        _receive = receive;
        _width = (int)width;
        _height = (int)height;
        _wb = new WriteableBitmap((int)width, (int)height, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null);
        // Arms teardown: _CleanUp only acts from NOT_STARTED, and the field starts as COMPLETED,
        // so Stop before Start does nothing.
        _CleanUpState = CaptureState.NOT_STARTED;

        PhmiNative.NativeHandleData ddfParams = new PhmiNative.NativeHandleData();
        ddfParams.hostName = hostname;
        ddfParams.port = (UInt32)port;
        ddfParams.keyFormat = key;
        ddfParams.width = width;
        ddfParams.height = height;
        ddfParams.sslVersion = sslVersion;
        ddfParams.sslCipherSuite = sslCipherSuite;

        _ddf = PhmiNative.PHMINative_CreateHandle(ref ddfParams);

        // An invalid handle ends Start before callbacks are registered or the connect call is
        // queued.
        if (_ddf.IsInvalid)
        {
            throw new System.ApplicationException("cppclient.dll:Create() is invalid");
        }

        _callback.RegisterCallbacks(_ddf, this);

        // ThreadPool が有効になっているのでメソッドで直接渡して良い
        System.Threading.ThreadPool.QueueUserWorkItem(_RunMessageLoop);
    }

    public void Stop()
    {
        // Passes true so OnIdle is not raised for a teardown the caller asked for.
        _CleanUp(true);
    }
    
    public void SendMouseMove(int x, int y)
    {
        try
        {
            // Input is dropped when the handle is null, invalid or closed, and any exception from
            // the native call is swallowed.
            if (_IsRunning())
            {
                PhmiNative.PHMINative_NotifyMouseMove(_ddf, x, y);
            }
        }
        catch { }
    }

    public void SendMouseDown(int x, int y)
    {
        try
        {
            if (_IsRunning())
            {
                PhmiNative.PHMINative_NotifyMouseDown(_ddf, x, y);
            }
        }
        catch { }
    }

    public void SendMouseUp(int x, int y)
    {
        try
        {
            if (_IsRunning())
            {
                PhmiNative.PHMINative_NotifyMouseUp(_ddf, x, y);
            }
        }
        catch { }
    }

    public void SendText(string text)
    {
        try
        {
            if (_IsRunning())
            {
                PhmiNative.PHMINative_NotifyUserInput(_ddf, text);
            }

            // Clearing _status re-enables one more OnPageInfo or OnCompleted notification; it is
            // cleared even when the handle is not running.
            _status = false;
        }
        catch { }
    }

    // コールバック関数1：タイトル変更通知
    public void OnTitleChanged()
    {
        String title = Marshal.PtrToStringAnsi(PhmiNative.PHMINative_GetLastError(_ddf));
        _events.OnTitle(title);

        // Teardown, which disposes the handle, runs on a thread-pool thread instead of inside this
        // callback; a title change therefore ends the session and raises OnIdle unless teardown
        // has already been claimed.
        System.Threading.ThreadPool.QueueUserWorkItem(_ProcessTerminate);
    }

    // コールバック関数2：ユーザーメッセージ通知
    public void OnStatusReceived()
    {
        String status = Marshal.PtrToStringAnsi(PhmiNative.PHMINative_GetUserMessage(_ddf));
        _events.OnStatus(status);
    }

    // コールバック関数3：ステータス更新通知
    public void OnPageInfoChanged()
    {
        // _status is a latch shared with OnInputCompleted: whichever fires first sets it, and both
        // stay silent until SendText clears it.
        if (_status) return;

        // Status
        _status = true;

        // Get status values.
        PhmiNative.PHMINative_GetUserInputParams(_ddf,
            out IntPtr statusPtr, out IntPtr ipcStatePtr, out IntPtr passwordStatusPtr);

        // Cast To C# String.
        string status = Marshal.PtrToStringAnsi(statusPtr);
        string ipcState = Marshal.PtrToStringAnsi(ipcStatePtr);
        string passwordStatus = Marshal.PtrToStringAnsi(passwordStatusPtr);

        // Change Status.
        _events.OnPageInfo(ipcState, passwordStatus, status);
    }

    // コールバック関数4：入力完了通知
    public void OnInputCompleted()
    {
        if (_status) return;

        _status = true;
        _events.OnCompleted();
    }

    // コールバック関数5：フレーム受信通知
    public void OnFrameReady()
    {
        // Get Frame Info.
        PhmiNative.PHMINative_GetScreenUpdate(_ddf,
            out uint x, out uint y, out uint width, out uint height, out IntPtr dataPtr);

        // Update DispatchObject.
        ((System.Windows.Threading.DispatcherObject)_receive).Dispatcher.Invoke(delegate() {

            // Update Image and Send.
            _UpdateBitmapImage(dataPtr, (int)x, (int)y, (int)width, (int)height);
            // Dispatcher.Invoke is synchronous, so the native buffer is copied before OnFrameReady
            // returns; OnFrame receives the same bitmap instance each time.
            _events.OnFrame(_wb);
        });
    }

    // コールバック関数6：エラー発生時通知
    public void OnErrorRaised()
    {
        string message = Marshal.PtrToStringAnsi(PhmiNative.PHMINative_GetChangeScreenParams(_ddf));
        _events.OnError(message);
    }

    // コールバック関数7：当該クラス停止通知
    public void OnIdleCheck()
    {
        // Only a running session is torn down here; during or after cleanup the check fails and
        // nothing happens.
        if (_CleanUpState == CaptureState.NOT_STARTED)
        {
            _CleanUp(false);
        }
    }

    // キャッシュブロックの画像更新
    private unsafe void _UpdateBitmapImage(IntPtr lpbuf, int x, int y, int wid, int hgt)
    {
        // The x > _width - wid form keeps the check free of the overflow x + wid could hit.
        // Example with _width 100: wid 30 at x 80 fails because 80 > 70, so nothing is drawn.
        if (lpbuf == IntPtr.Zero || x < 0 || y < 0 || wid < 0 || hgt < 0 ||
            wid > _width || hgt > _height || x > _width - wid || y > _height - hgt)
        {
            return;
        }

        // BackBuffer may only be written between Lock and Unlock; AddDirtyRect tells WPF which
        // area to redraw.
        _wb.Lock();

        const int ImagePixelSize = 3;
        // The source uses the full-frame stride, e.g. x=10, y=2, width 100 gives 10*3 + 2*3*100 = 630
        // bytes; the destination uses the back buffer's own stride, which may be padded.
        var dstBuffer = (byte*)_wb.BackBuffer + x * ImagePixelSize + y * _wb.BackBufferStride;     // 送信先の左上画素位置
        var srcBuffer = (byte*)lpbuf + x * ImagePixelSize + y * ImagePixelSize * _width;    // 送信元の左上画素位置

        // Bytes skipped from the end of one copied source row to the next, since source rows are
        // exactly _width pixels; _width 100 and wid 30 give 70 * 3 = 210.
        var addWidth = (_width - wid) * ImagePixelSize;   // 画素列の加算値
        // Same skip for the destination, measured with the back buffer stride so any row padding
        // is stepped over.
        var dstAddWidth = _wb.BackBufferStride - wid * ImagePixelSize;

        for (int lines = 0; lines < hgt; lines++)
        {
            byte* buffEnd = dstBuffer + wid * ImagePixelSize;
            while (dstBuffer < buffEnd)
            {
                *dstBuffer++ = *srcBuffer++;
            }

            dstBuffer += dstAddWidth;
            srcBuffer += addWidth;
        }

        _wb.AddDirtyRect(new Int32Rect(x, y, wid, hgt));

        _wb.Unlock();
    }

    // CleanUp
    private void _CleanUp(bool userCode)
    {
        bool claimed;
        // Only one caller can move the state from NOT_STARTED to IN_PROGRESS; concurrent Stop,
        // title-change and idle paths race here, and the losers return without doing anything.
        lock (_cleanUpLock)
        {
            claimed = _CleanUpState == CaptureState.NOT_STARTED;
            if (claimed) _CleanUpState = CaptureState.IN_PROGRESS;
        }
        if (claimed)
        {

            if(_ddf != null)
            {
                _ddf.Dispose();
                // Nulling the handle makes _IsRunning return false, so later Send* calls stop
                // reaching the native side.
                _ddf = null;
            }

            _callback.Cleanup();

            if (userCode == false)
            {
                //アプリ側でエラー時の復旧処理
                _events.OnIdle();
            }
            // Written outside the lock; the next Start resets it to NOT_STARTED.
            _CleanUpState = CaptureState.COMPLETED;
        }
    }

    private bool _IsRunning()
    {
        if ((null == _ddf) || _ddf.IsInvalid)
        {
            return false;
        }

        return !_ddf.IsClosed;
    }

    // メッセージ処理のスレッド
    void _RunMessageLoop(Object _)
    {
        // Runs on the pool thread queued in Start, so Start returns without waiting for this call.
        PhmiNative.PHMINative_Connect(_ddf);
    }

    private void _ProcessTerminate(object _)
    {
        _CleanUp(false);
    }

    private SafeDeviceHandle _ddf;
    private DeviceWindow _receive;
    private CaptureCallbacks _events;
    private int _width;
    private int _height;
    private WriteableBitmap _wb;
    private bool _status;
    private HandleRegistry _callback = new HandleRegistry();

    private CaptureState _CleanUpState = CaptureState.COMPLETED;
    private readonly object _cleanUpLock = new object();

    private enum CaptureState : int
    {
        NOT_STARTED = 0,
        IN_PROGRESS = 1,
        COMPLETED = 2,
    }
}
