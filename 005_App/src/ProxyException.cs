using System;

/// <summary>Thrown when a proxy answers outside the protocol, such as a SOCKS5 proxy that refuses.</summary>
internal sealed class ProxyException : Exception
{
    public ProxyException(string message) : base(message)
    {
    }
}
