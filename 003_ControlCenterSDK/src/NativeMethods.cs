using System;
using System.Runtime.InteropServices;

/// <summary>Shell call of <see cref="FileEntry"/>: the type name of a file (SHGetFileInfo).</summary>
internal static class NativeMethods
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct VolumeInfo
    {
        public IntPtr iconHandle;
        public int iconIndex;
        public uint attributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string displayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string atk;
    }

    [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto)]
    internal static extern IntPtr asx(string path, uint fileAttributes, ref VolumeInfo info, uint infoSize, uint flags);
}

/// <summary>Kernel handle close of <see cref="SafeNativeHandle"/>.</summary>
internal static class NativeMethods2
{
    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool CloseHandle(IntPtr handle);
}
