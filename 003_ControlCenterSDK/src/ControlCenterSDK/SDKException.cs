using System;

namespace ControlCenterSDK
{
    /// <summary>Thrown when the SDK cannot start: its application thread or a dependency fails.</summary>
    public class SDKException : Exception
    {
        public SDKException(string message) : base(message)
        {
        }
    }
}
