using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

sealed class Socks5Client
{
    static readonly string[] socks_errors = new string[]
    {
        "Request granted.",
        "General failure",
        "Connection not allowed by ruleset",
        "Network unreachable",
        "Host unreachable",
        "Connection refused by destination host",
        "TTL expired",
        "Command not supported / protocol error",
        "Address type not supported",
        "Unknown error"
    };

    /// <summary>
    /// Takes host as an IP literal, or otherwise resolves it and uses the first address. If nothing
    /// resolves, it returns without connecting, and the Send that follows fails on the unconnected
    /// socket.
    /// </summary>
    static void ConnectTo(Socket socket, string host, int port)
    {
        //interpret host as an ip address, or a hostname and convert
        IPHostEntry ipHost = null;
        IPAddress ip = null;
        try {
            ip = IPAddress.Parse(host);
        }
        catch (FormatException) {
            ipHost = DnsHelper.ResolveHost(host);
            if (ipHost.AddressList.Length > 0) {
                ip = ipHost.AddressList[0];
            }
        }
        if (ip == null) {
            return;
        }
        IPEndPoint ep = new IPEndPoint(ip, port);
        socket.Connect(ep);
    }

    public static Socket ConnectThroughSocks5(
        Socket s,
        string proxyHost,
        int proxyPort,
        string destinationHost,
        int destinationPort)
    {
        IPAddress ipAddress = null;
        try {
            ipAddress = IPAddress.Parse(destinationHost);
        }
        catch (FormatException) { }

        byte[] buffer = new byte[257];
        byte[] received = new byte[257];

        ConnectTo(s, proxyHost, proxyPort);

        int req_len = 0;
        // Greeting: version 5, offering two methods, both of them 0, which is no authentication.
        buffer[req_len++] = 5;
        buffer[req_len++] = 2;
        buffer[req_len++] = 0;
        buffer[req_len++] = 0;
        s.Send(buffer, req_len, SocketFlags.None);
        if (s.Receive(received, 2, SocketFlags.None) != 2) {
            throw new ProxyException("Unexpected reply from the proxy server.");
        }
        // A reply of 255 means that none of the offered methods was accepted.
        if (received[1] == 255) {
            s.Close();
            throw new ProxyException("The proxy server rejected the offered authentication methods.");
        }

        req_len = 0;
        // CONNECT request: version 5, command 1, reserved 0, then the address type, which is 1 for
        // IPv4, 4 for IPv6 and 3 for a domain name.
        buffer[req_len++] = 5;
        buffer[req_len++] = 1;
        buffer[req_len++] = 0;
        byte[] addr;
        if (ipAddress != null) {
            switch (ipAddress.AddressFamily) {
                case AddressFamily.InterNetwork:
                    buffer[req_len++] = 1;
                    addr = ipAddress.GetAddressBytes();
                    addr.CopyTo(buffer, req_len);
                    req_len += addr.Length;
                    break;
                case AddressFamily.InterNetworkV6:
                    buffer[req_len++] = 4;
                    addr = ipAddress.GetAddressBytes();
                    addr.CopyTo(buffer, req_len);
                    req_len += addr.Length;
                    break;
            }
        }
        else {
            buffer[req_len++] = 3;
            // Convert.ToByte throws on a name longer than 255 characters, and the name and port
            // must fit in the 257-byte buffer.
            buffer[req_len++] = Convert.ToByte(destinationHost.Length);
            addr = Encoding.Default.GetBytes(destinationHost);
            addr.CopyTo(buffer, req_len);
            req_len += addr.Length;
        }
        byte[] port_bytes = BitConverter.GetBytes((ushort)destinationPort);
        // The port is written in network byte order. On a little-endian machine, 8080 (0x1F90) is
        // sent as 0x1F, 0x90.
        for (int n = port_bytes.Length - 1; n >= 0; n--) {
            buffer[req_len++] = port_bytes[n];
        }
        s.Send(buffer, req_len, SocketFlags.None);
        s.Receive(received);
        if (received[1] != 0) {
            // Error codes map to socks_errors by index; a code above 9 falls outside the table.
            throw new ProxyException(socks_errors[received[1]]);
        }

        return s;
    }
}
