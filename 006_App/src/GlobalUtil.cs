using System;
using System.Net.Sockets;

///////////////////////////////////////////////////////////////////////////
#region IPUtils

/// <summary>
/// IP utility class
/// </summary>
internal static partial class NetworkHelper
{
    /// <summary>
    /// Indicates whether the specified IP is valid.
    /// </summary>
    /// <returns>True if the IP is valid.</returns>
    public static bool IsValidIpv4Address(string ip)
    {
        // Null and empty input must be rejected before Split is called.
        if (ip == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(ip))
        {
            return false;
        }
        // Exactly four dot-separated parts are required, so "1.2.3" and "1.2.3.4." both fail the
        // count check.
        string[] subIPs = ip.Split('.');

        if (subIPs.Length == 4)
        {
            for (int i = 0; i < 4; ++i)
            {
                string subIP = subIPs[i];
                if (subIP.Length == 0)
                {
                    return false;
                }
                int result = 0;
                try
                {
                    // Non-numeric or out-of-int-range text throws and is reported as invalid. Text
                    // such as "256" parses but then fails the range check below.
                    result = int.Parse(subIP);
                }
                catch
                {
                    return false;
                }
                if (result < 0 || result > 255)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Safely being shutdown a socket with error-catching.
    /// </summary>
    /// <param name="socket">the socket object being shutdowned.</param>
    public static void CloseSocket(ref Socket socket)
    {
        // The outer try covers Close. Any exception is swallowed, and the caller's reference is
        // nulled in every case.
        try
        {
            if (socket != null)
            {
                try
                {
                    // Shutdown runs only on a connected socket. Its failures are ignored, so Close
                    // still runs.
                    if (socket.Connected)
                    {
                        socket.Shutdown(SocketShutdown.Both);
                    }
                }
                catch { }
                socket.Close();
            }
        }
        catch { }
        // Through the ref parameter the caller's variable is cleared, so calling this again on it
        // does nothing.
        socket = null;
    }

    /// <summary>
    /// Gets the part of the IP before the ':' character.
    /// </summary>
    public static string TrimAfterSeparator(string ip)
    {
        if (ip.IndexOf(":") != -1)
        {
            return ip.Substring(0, ip.IndexOf(":"));
        }
        else
        {
            return ip;
        }
    }

    /// <summary>
    /// Convert IP to UInt32
    /// </summary>
    public static UInt32 IpToUInt32(string ip)
    {
        UInt32 val = 0;
        // If passed string is a correct textual representation of IP
        if (IsValidIpv4Address(ip))
        {
            string[] ips = ip.Split('.');
            if (ips.Length == 4)
            {
                for (int i = 0; i < 3; ++i)
                {
                    // Each octet was already checked to be 0 to 255, so four of them fit exactly
                    // in 32 bits.
                    val += UInt32.Parse(ips[i]);
                    val <<= 8;
                }
                val += UInt32.Parse(ips[3]);
            }
        }
        return val;
    }
    
}

#endregion // IPUtils


#region OperationCompletedEventArgs

/// <summary>
/// Operation completed result.
/// </summary>
internal sealed class OperationCompletedEventArgs : EventArgs
{
    /// <summary>
    /// Immutable. Every field is set once in the constructor.
    /// </summary>
    private readonly OperationResult result;
    private readonly GrantType loginResult;
    private readonly String errorMsg;
    private readonly String subErrorMsg;
    private readonly String subErrorCode;
    private readonly System.Guid? reqID;

    /// <summary>
    /// The status of the operation.
    /// </summary>
    public enum OperationResult
    {
        /// <summary>
        /// The operation succeeded.
        /// </summary>
        Succeeded = 0,
        /// <summary>
        /// The operation failed.
        /// </summary>
        Failed = 1,
        /// <summary>
        /// Cancelled by user.
        /// </summary>
        Cancelled = 2
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public OperationCompletedEventArgs(GrantType loginResult, OperationResult result, String errorMsg, String subErrorMsg = null, String subErrorCode = null, System.Guid? reqID = null)
    {
        // The optional values default to null; a null reqID means there is no request ID.
        this.loginResult = loginResult;
        this.result = result;
        this.errorMsg = errorMsg;
        this.subErrorMsg = subErrorMsg;
        this.subErrorCode = subErrorCode;
        this.reqID = reqID;
    }

    /// <summary>
    /// Get the grant type.
    /// </summary>
    /// <returns>The grant type.</returns>
    public GrantType GetRouter()
    {
        return this.loginResult;
    }

    /// <summary>
    /// Get the operation status.
    /// </summary>
    /// <returns>The status.</returns>
    public OperationResult GetResult()
    {
        return this.result;
    }

    /// <summary>
    /// Get error message when the operation fails.
    /// </summary>
    /// <returns>The short error message.</returns>
    public String GetMessage()
    {
        return this.errorMsg;
    }

    /// <summary>
    /// Get the sub-error message when the operation fails.
    /// </summary>
    /// <returns>The long / descriptive error message.</returns>
    public String GetDetail()
    {
        return this.subErrorMsg;
    }

    /// <summary>
    /// Get the sub-error code when the operation fails.
    /// </summary>
    /// <returns>The error code.</returns>
    public String GetExtra()
    {
        return this.subErrorCode;
    }

    /// <summary>
    /// Get Request ID
    /// </summary>
    /// <returns>Request ID / NULL if none</returns>
    public System.Guid? GetRequestId()
    {
        return this.reqID;
    }

    /// <summary>
    /// Get object in string type.
    /// </summary>
    /// <returns>A string type of this object.</returns>
    public override string ToString()
    {
        var result = string.Format("[{0}: {1}]", "UserName", GetRouter());
        result += string.Format("[{0}: {1}]", "LoginResult", GetResult());
        result += "[ErrorMsg: " + GetMessage();

        return result;
    }

}

#endregion //OperationCompletedEventArgs
