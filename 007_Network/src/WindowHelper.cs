using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

/// <summary>
/// What the main window asks of its native window once it has one (SourceInitialized): the settings form
/// keeps its size, so the maximize box is taken off its title bar. It can still be minimized, which
/// ActivateMainWindow undoes.
/// </summary>
internal static class WindowHelper
{
    private const int GWL_STYLE = -16;

    private const int WS_MAXIMIZEBOX = 0x10000;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    public static void cts(Window window)
    {
        IntPtr handle = new WindowInteropHelper(window).Handle;
        SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MAXIMIZEBOX);
    }
}
