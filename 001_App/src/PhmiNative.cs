using System;
using System.Runtime.InteropServices;

/// <summary>
/// The entry points of the PHMI screen client, cppclient.dll, as CaptureSession, HandleRegistry and
/// SafeDeviceHandle call them. PHMINative_RegisterCallbacks hands a handle its seven callbacks.
/// </summary>
internal static class PhmiNative
{
    /// <summary>
    /// The connection a handle is created for.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct NativeHandleData
    {
        public string hostName;
        public uint port;
        public string keyFormat;
        public uint width;
        public uint height;
        public string sslVersion;
        public string sslCipherSuite;
    }

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern SafeDeviceHandle PHMINative_CreateHandle(ref NativeHandleData data);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_CloseHandle(IntPtr handle);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_Connect(SafeDeviceHandle handle);

    /// <summary>
    /// What the library calls on an event of a handle: one of CaptureSession's On* methods, which read
    /// the event's data through the getters below.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void Callback();

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_RegisterCallbacks(SafeDeviceHandle handle, Callback onTitle, Callback onStatus,
        Callback onPageInfo, Callback onInputCompleted, Callback onFrame, Callback onError, Callback onStopped);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_NotifyMouseMove(SafeDeviceHandle handle, int x, int y);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_NotifyMouseDown(SafeDeviceHandle handle, int x, int y);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_NotifyMouseUp(SafeDeviceHandle handle, int x, int y);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void PHMINative_NotifyUserInput(SafeDeviceHandle handle, string text);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr PHMINative_GetLastError(SafeDeviceHandle handle);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr PHMINative_GetUserMessage(SafeDeviceHandle handle);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr PHMINative_GetChangeScreenParams(SafeDeviceHandle handle);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_GetUserInputParams(SafeDeviceHandle handle, out IntPtr status, out IntPtr ipcState, out IntPtr passwordStatus);

    [DllImport("cppclient.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void PHMINative_GetScreenUpdate(SafeDeviceHandle handle, out uint x, out uint y, out uint width, out uint height, out IntPtr data);
}
