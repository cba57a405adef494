using System;

/// <summary>A native library call failed (for example a native cipher could not be created).</summary>
internal sealed class NativeException : Exception
{
    public NativeException(string message) : base(message)
    {
    }
}
