using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

internal sealed class Socks5Client
{
    /// <summary>
    /// Indexed directly by the SOCKS5 reply code, so the order of the entries must match the codes
    /// 0 to 9.
    /// </summary>
    private static readonly string[] errorDescription = new string[]
    {
        StringDecoder.DecodeString(1400904537),
        StringDecoder.DecodeString(1400904353),
        StringDecoder.DecodeString(1400904325),
        StringDecoder.DecodeString(1400904402),
        StringDecoder.DecodeString(1400904393),
        StringDecoder.DecodeString(1400904225),
        StringDecoder.DecodeString(1400904223),
        StringDecoder.DecodeString(1400904306),
        StringDecoder.DecodeString(1400904303),
        StringDecoder.DecodeString(1400904269)
    };

    /* Connect the socket to the given host */
    private static void ConnectToHost(Socket SocksSocket, string host, int port)
    {
        IPHostEntry ipHostEntry = null;

        // attempt to convert to an ip address
        IPAddress ipAddr = null;

        try
        {
            ipAddr = IPAddress.Parse(host);
        }
        catch (FormatException)
        {
            // A host that is not an IP literal is resolved through DNS, and only the first address
            // is used.
            ipHostEntry = DnsHelper.ResolveHost(host);
            if (ipHostEntry.AddressList.Length > 0)
                ipAddr = ipHostEntry.AddressList[0];
        }

        // If resolution returns no addresses, the method returns without connecting and without
        // throwing.
        if (ipAddr == null)
            return;

        // create endpoint
        IPEndPoint ep = new IPEndPoint(ipAddr, port);

        // connect to the remote host
        SocksSocket.Connect(ep);
    }

    public static Socket ConnectViaSocks5(Socket SocksSocket, string host, int port, string SocksServer, int socksPort)
    {
        // attempt to convert to an ip address
        IPAddress ipAddr = null;

        try
        {
            IPAddress newIpAddr = IPAddress.Parse(SocksServer);
            ipAddr = newIpAddr;
        }
        catch (FormatException)
        {
        }

        byte[] request = new byte[257];
        byte[] response = new byte[257];
        ushort nIndex;

        ConnectToHost(SocksSocket, host, port);

        // Send the receiveBuffer to the host to negotiate the socks authentication method.
        nIndex = 0;
        // The greeting is version 5, a count of methods, then one byte per method. Method 0 means
        // no authentication.
        request[nIndex++] = 5;  // Version 5 (only defined version)
        request[nIndex++] = 2;  // 2 Authentication methods are in packet...
        request[nIndex++] = 0;  // NO AUTHENTICATION REQUIRED
        request[nIndex++] = 0;  // no authentication required
        SocksSocket.Send(request, nIndex, SocketFlags.None);

        // Receive available authentication methods
        if (SocksSocket.Receive(response, 2, SocketFlags.None) != 2)
            throw new ProtocolException("Failed to negotiate a socks authentication method.");

        // check the negotiated authentication method
        if (response[1] == 255)
        {
            SocksSocket.Close();
            throw new ProtocolException("Server does not support a proper socks authentication method.");
        }

        // Send connect request
        nIndex = 0;
        request[nIndex++] = 5;   // version 5.
        request[nIndex++] = 1;   // command = connect.
        request[nIndex++] = 0;   // Reserve = must be 0x00

        // The address type is 1 for IPv4 (4 bytes), 4 for IPv6 (16 bytes) and 3 for a domain name
        // with a length prefix.
        if (ipAddr != null)
        {
            switch (ipAddr.AddressFamily)
            {
                case AddressFamily.InterNetwork:	// IPv4 address, 4 bytes
                    request[nIndex++] = 1;			// Address is IPV4
                    byte[] ipv4 = ipAddr.GetAddressBytes();
                    ipv4.CopyTo(request, nIndex);
                    nIndex += (ushort)ipv4.Length;
                    break;
                case AddressFamily.InterNetworkV6:	// IPv6 address, 16 bytes
                    request[nIndex++] = 4;          // Address is IPV6
                    byte[] ipv6 = ipAddr.GetAddressBytes();
                    ipv6.CopyTo(request, nIndex);
                    nIndex += (ushort)ipv6.Length;
                    break;
            }
        }
        else
        {
            request[nIndex++] = 3;						// Address is full-qualified domain name.
            // The length must fit in one byte; Convert.ToByte throws OverflowException for lengths
            // above 255.
            request[nIndex++] = Convert.ToByte(SocksServer.Length); // length of socksServer address.  We assume won't be longer than 255 bytes.
            byte[] bServerName = Encoding.Default.GetBytes(SocksServer);
            bServerName.CopyTo(request, nIndex);
            nIndex += (ushort)bServerName.Length;
        }

        // SOCKS wants the port in big-endian order, while BitConverter is little-endian here, so
        // the bytes are written in reverse. For example, 1080 = 0x0438 is sent as 04 38.
        byte[] PortInNetworkOrder = BitConverter.GetBytes((ushort)socksPort);  // Remote port number.
        for (int i = PortInNetworkOrder.Length - 1; i >= 0; i--)
            request[nIndex++] = PortInNetworkOrder[i];

        SocksSocket.Send(request, nIndex, SocketFlags.None);
        SocksSocket.Receive(response);

        // Byte 1 of the reply is the status code, and 0 means success.
        if (response[1] != 0)
            throw new ProtocolException(Socks5Client.errorDescription[response[1]]);

        return SocksSocket;
    }
}
