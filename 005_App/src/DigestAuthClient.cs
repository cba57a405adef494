/*
 * Opens a TCP connection to the host named by the WebSocket object and runs HTTP authentication
 * over it before handing the socket back. Connect turns the host name into an address,
 * OpenSocketTo connects with a 4000 ms timeout, then HandleAuthenticationChallenges loops: it
 * sends a request plus an answer for the current scheme and reads the status line. A status of 200
 * yields the socket, 404 or 503 yields null, and any other status makes ReadResponseAO pick the
 * next scheme from a WWW-Authenticate header. The parameters of that header go into
 * _WebSocketResponse for the digest step, and each scheme is dropped from the working list once
 * used, so none is tried twice.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

internal sealed class DigestAuthClient
{
	/// <summary>
	/// Source of the host name, ports, request path and credentials that every request and answer
	/// is built from.
	/// </summary>
	private WebSocket _socket;
	/// <summary>
	/// Parameters of the last parsed WWW-Authenticate header; null until ReadResponseAO has run,
	/// which always happens before the digest answer reads it.
	/// </summary>
	private Dictionary<string, string> _WebSocketResponse;
	/// <summary>
	/// Set by OpenSocketTo and reused when HandleAuthenticationChallenges reconnects after a failed
	/// attempt.
	/// </summary>
	private IPEndPoint _endPoint;
	/// <summary>
	/// Timeout for that reconnect; the first connect in OpenSocketTo uses 4000 ms instead.
	/// </summary>
	private const int httpActionTimeout_ms = 2000;

	private static readonly string AuthSchemeNone = StringResolver.GetString(1213828080);
	private static readonly string AuthSchemeChallenge = StringResolver.GetString(1213828069);
	private static readonly string AuthSchemeBasic = StringResolver.GetString(1213827870);
	private static readonly string AuthSchemeDigest = StringResolver.GetString(1213827858);

	/// <summary>
	/// Order matters: the first entry is the scheme of the first attempt, and ReadResponseAO
	/// matches header values against the entries in this order.
	/// </summary>
	private static readonly List<string> _supportedAuthResp = new List<string>()
	{
		AuthSchemeNone,
		AuthSchemeChallenge,
		AuthSchemeBasic,
		AuthSchemeDigest
	};

	public DigestAuthClient(WebSocket aWebSocket)
	{
		_socket = aWebSocket;
	}

	/// <summary>
	/// Returns null when the connect does not succeed or when authentication ends with 404 or 503.
	/// </summary>
	private Socket OpenSocketTo(IPAddress ipAdd)
	{
		this._endPoint = new IPEndPoint(ipAdd, _socket.HTTPPortNum);

		Socket socket = new Socket(_endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
		ConnectSocketWithTimeout(socket, _endPoint, 4000);

		if (socket.Connected)
		{
			if (HandleAuthenticationChallenges(ref socket))
			{
				return socket;
			}
			else
			{
				return null;
			}
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// ASCII encoding turns any non-ASCII character into '?' before it is Base64-encoded.
	/// </summary>
	public static string EncodeBase64(string plainText)
	{
		byte[] plainTextBytes = System.Text.Encoding.ASCII.GetBytes(plainText);
		return System.Convert.ToBase64String(plainTextBytes);
	}

	/// <summary>
	/// Here the input is always three digits taken from the status regex, so parsing succeeds.
	/// </summary>
	private static bool TryParseInt(string strNum, out int retInt)
	{
		try
		{
			retInt = int.Parse(strNum);
			return true;
		}
		catch
		{
			retInt = 0;
			return false;
		}
	}

	/// <summary>
	/// The look-behind requires "HTTP/1.1 " before three digits, e.g. "HTTP/1.1 407 Proxy
	/// Authentication Required" gives 407; a line without that prefix throws.
	/// </summary>
	private static int FindHttpStatusNumbers(string tLine)
	{
		Match tMatch = Regex.Match(tLine, @"(?<=(HTTP/1.1 ))[0-9][0-9][0-9]");
		if (tMatch.Success)
		{
			int tNum;
			if (TryParseInt(tMatch.Value, out tNum))
			{
				return tNum;
			}
		}

		throw new ProxyException("No status code found, communication error: " + tLine);
	}

	/// <summary>
	/// A null line means the stream ended before a status line arrived.
	/// </summary>
	private static int GetHttpStatus(StreamLineReader tStream)
	{
		string tLine = tStream.ReadLine();
		if (tLine != null)
		{
			return FindHttpStatusNumbers(tLine);
		}

		throw new ProxyException("Error, unexpected status received");
	}

	/// <summary>
	/// True when the line holds at least one character that is neither a control character nor
	/// whitespace; a line of only "\r" gives false, which marks the end of the headers.
	/// </summary>
	private static bool IsNoneTabSpaceString(string str1)
	{
		foreach (char tChar in str1)
		{
			if (!char.IsControl(tChar) && !char.IsWhiteSpace(tChar))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Reads header lines up to a blank line or end of stream, and takes the first WWW-Authenticate
	/// header whose value starts with a scheme still in tSupportedHeader. 17 is the length of
	/// "WWW-Authenticate:". The scheme name plus one separator character is cut off and the rest is
	/// parsed into parameters. The matched scheme is removed from the caller's list. If no header
	/// matches, it throws.
	/// </summary>
	private static void ReadResponseAO(StreamLineReader tStream, List<string> tSupportedHeader, out string o_AO_Resp, out Dictionary<string, string> o_AO_Resp_Params)
	{
		string tLine;
		while (true)
		{
			tLine = tStream.ReadLine();
			if (tLine == null || !IsNoneTabSpaceString(tLine)) break;
			if (tLine.StartsWith("WWW-Authenticate:", StringComparison.OrdinalIgnoreCase))
			{
				tLine = tLine.Substring(17).TrimStart();
				foreach (string tKey in tSupportedHeader)
				{
					if (tLine.StartsWith(tKey, StringComparison.OrdinalIgnoreCase))
					{
						o_AO_Resp = tKey;
						if ((tKey.Length + 1) < tLine.Length)
							tLine = tLine.Substring(tKey.Length + 1);
						else
							tLine = string.Empty;
						o_AO_Resp_Params = GetResponseParameter(tLine);
						tSupportedHeader.Remove(tKey);
						tStream.SuccessAdancedSetLocation();
						return;
					}
				}
			}
		}

		throw new ProxyException("Error, no supported authentication scheme");
	}

	/// <summary>
	/// Returns capture group 1 and cuts rLine down to the text after the whole match.
	/// </summary>
	private static string FindParamsSubPart(Match tMatch, ref string rLine)
	{
		Match tKey = tMatch;
		string subPart = tKey.Groups[1].Value;
		rLine = rLine.Substring(tMatch.Index + tMatch.Length);

		return subPart;
	}

	// store response as key value dictionary
	private static Dictionary<string, string> GetResponseParameter(string keyValueLine)
	{
		Dictionary<string, string> KV_Dictionary = new Dictionary<string, string>();
		while (true)
		{
			//key only part:
			Match tMatch;
			tMatch = Regex.Match(keyValueLine, @"(?:^|\s)([A-Za-z0-9]+)=");
			if (!tMatch.Success) break;

			string key = FindParamsSubPart(tMatch, ref keyValueLine);
			if (keyValueLine.Length == 0) break;
			if (keyValueLine[0] == '\"')
			{
				//dig the string value "****"
				tMatch = Regex.Match(keyValueLine, @"((""[ -!#-[\]-~（]*""))");
			}
			else
			{
				//dig the non-string value
				tMatch = Regex.Match(keyValueLine, @"((\s?)([ -!#-[\]-~（]+))");
			}

			if (!tMatch.Success) break;
			string strVal = FindParamsSubPart(tMatch, ref keyValueLine);
			KV_Dictionary.Add(key, strVal);
		}

		return KV_Dictionary;
	}

	/// <summary>
	/// Writes two lines from resolved templates filled with the socket's host, port and path, then
	/// an empty line.
	/// </summary>
	private void SendUAHeader(StreamLineReader tStream)
	{
		// ***** send header part
		// ***** 1.send GET/POST header
		tStream.WriteLine(StringResolver.GetString(1213827102), _socket.HostAddress, _socket.PortNum, _socket.ReqSubPath);
		tStream.WriteLine(StringResolver.GetString(1213827135), _socket.HostAddress);
		tStream.WriteLine("");
	}

	/// <summary>
	/// Returns null for a missing key; the lookup is case-sensitive, so the key must match the
	/// spelling parsed from the header.
	/// </summary>
	private string GetValLowerCase(string keyName)
	{
		if (this._WebSocketResponse.ContainsKey(keyName))
		{
			return this._WebSocketResponse[keyName];
		}

		return null;
	}

	/// <summary>
	/// Encoding.Default depends on the runtime and platform, so non-ASCII input can hash
	/// differently; the 16-byte digest becomes 32 lowercase hex characters.
	/// </summary>
	private static string computeStrMD5Hash(string strText)
	{
		byte[] tPasswdMD5 = MD5.Create().ComputeHash(Encoding.Default.GetBytes(strText));

		StringBuilder strBuilder = new StringBuilder();
		for (int i = 0; i < tPasswdMD5.Length; i++)
		{
			strBuilder.Append(tPasswdMD5[i].ToString("x2"));
		}

		return strBuilder.ToString();
	}

	/// <summary>
	/// Eight random bytes become a 12-character Base64 cnonce. HA1 hashes user:realm:password and,
	/// when the algorithm value equals the resolved string, is hashed again with nonce and cnonce.
	/// HA2 hashes "GET:/" plus host:port, and the final hash joins HA1, nonce, cnonce and HA2 with
	/// resolved separators. Realm and nonce come from GetValLowerCase, so quoted values go into the
	/// hashes with their quotes.
	/// </summary>
	private void SendDigestAOResponse(StreamLineReader tStream)
	{
		//generate the cnonce
		byte[] _random_bytestr = new byte[8]; // 64-bit cnonce
		using (RandomNumberGenerator _rnd = RandomNumberGenerator.Create())
		{
			_rnd.GetBytes(_random_bytestr);
		}
		string _cnonce = System.Convert.ToBase64String(_random_bytestr);

		//Send authorization response
		//1. Compute Response:
		string _realm = GetValLowerCase("realm");
		string _nonce = GetValLowerCase("nonce");
		string _algorithm = GetValLowerCase("algorithm");			// aka: md5,md5-sess
		string _opaque = GetValLowerCase("opaque");
		// Opaque is wrapped in resolved text only when the server sent it; otherwise an empty
		// string fills its template slot.
		if (_opaque != null)
		{
			_opaque = StringResolver.GetString(1213827470) + _opaque + StringResolver.GetString(1213830008);
		}
		else
		{
			_opaque = string.Empty;
		}

		//HA1:
		string _HA1 = computeStrMD5Hash(_socket.UIDString + ":" + _realm + ":" + _socket.PIDString);
		if (_algorithm != null && _algorithm == StringResolver.GetString(1213827513))
		{
			_HA1 = computeStrMD5Hash(_HA1 + ":" + _nonce + ":" + _cnonce);
		}

		// store uri
		string _uri = _socket.HostAddress + ":" + _socket.PortNum.ToString();

		//HA2:
		string _HA2 = computeStrMD5Hash("GET:/" + _uri);

		// build the final response
		string _FinalResp = computeStrMD5Hash(_HA1 + ":" + _nonce + StringResolver.GetString(1213827551) + _cnonce + StringResolver.GetString(1213827534) + _HA2);
		tStream.WriteLine(StringResolver.GetString(1213827581),
			_socket.UIDString,
			_realm,
			_nonce,
			_uri,
			StringResolver.GetString(1213827445),
			StringResolver.GetString(1213827438),
			_cnonce,
			_FinalResp,
			_opaque);
	}

	/// <summary>
	/// Flushes so that the negotiate message reaches the server before ReadServerChallenge starts
	/// reading.
	/// </summary>
	private static void SendNegotiateRequest(StreamLineReader tStream)
	{
		string tNegotiate = AuthMessageBuilder.CreateNegotiateMessage();
		tStream.WriteLine(StringResolver.GetString(1213826719), tNegotiate);
		tStream.Flush();
	}

	/// <summary>
	/// Sends a fresh request header, then an authenticate message built from the credentials, eight
	/// random client bytes and the Base64-decoded server challenge; a malformed challenge makes
	/// FromBase64String throw FormatException.
	/// </summary>
	private void SendChallengeResponse(StreamLineReader tStream, string challenge)
	{
		SendUAHeader(tStream);
		byte[] tClientChallenge = new byte[8];
		using (RandomNumberGenerator _rnd = RandomNumberGenerator.Create())
		{
			_rnd.GetBytes(tClientChallenge);
		}
		if (_socket.DomainString == null)
		{
			// A null domain is replaced with an empty string on the shared WebSocket object, so
			// the change outlasts this call.
			_socket.DomainString = string.Empty;
		}
		string tAuthenticate = AuthMessageBuilder.CreateAuthenticateMessage(_socket.UIDString, _socket.PIDString, _socket.DomainString, string.Empty, tClientChallenge, System.Convert.FromBase64String(challenge));
		tStream.WriteLine(StringResolver.GetString(1213826719), tAuthenticate);
	}

	/// <summary>
	/// Skips lines until one matches the resolved pattern and returns its first capture group; end
	/// of stream throws.
	/// </summary>
	private static string ReadServerChallenge(StreamLineReader tStream)
	{
		string tLine;
		while ((tLine = tStream.ReadLine()) != null)
		{
			Match tMatch = Regex.Match(tLine, StringResolver.GetString(1213826747));
			if (!tMatch.Success) continue;

			string challenge = tMatch.Groups[1].Value;
			tStream.SuccessAdancedSetLocation();
			return challenge;
		}

		throw new ProxyException(StringResolver.GetString(1213826727));
	}

	/// <summary>
	/// The order is fixed: negotiate and flush, read the server's challenge, then answer it.
	/// </summary>
	private void SendChallengeAOResponse(StreamLineReader tStream)
	{
		SendNegotiateRequest(tStream);
		string challenge = ReadServerChallenge(tStream);
		SendChallengeResponse(tStream, challenge);
	}

	/// <summary>
	/// The none scheme adds no header, and an unknown scheme throws.
	/// </summary>
	private void SendAOResponse(StreamLineReader tStream, string scheme)
	{
		if (scheme == AuthSchemeNone)
		{
			return;
		}
		if (scheme == AuthSchemeBasic)
		{
			string AO_Resp = EncodeBase64(_socket.UIDString + ":" + _socket.PIDString);
			tStream.WriteLine(StringResolver.GetString(1213826797), AO_Resp);
			return;
		}
		if (scheme == AuthSchemeDigest)
		{
			SendDigestAOResponse(tStream);
			return;
		}
		if (scheme == AuthSchemeChallenge)
		{
			SendChallengeAOResponse(tStream);
			return;
		}

		throw new ProxyException(StringResolver.GetString(1213826568) + scheme);
	}

	/// <summary>
	/// The socket is passed by ref because a failed attempt replaces it, and the caller must get
	/// the new one.
	/// </summary>
	private bool HandleAuthenticationChallenges(ref Socket aSocket)
	{
		//prepare the stream for network io operation
		StreamLineReader tStream = new StreamLineReader(aSocket);

		List<string> tSupportedResponseHeader = new List<string>(_supportedAuthResp);
		// The first attempt uses the first list entry, which is removed so no later header can
		// select it again.
		string direction = tSupportedResponseHeader[0];
		tSupportedResponseHeader.Remove(direction);
		while (true)
		{
			Logger.LogInfo("Sending an authentication request: " + direction);
			int _statusNum;
			try
			{
				//1.send GET/POST header
				SendUAHeader(tStream);
				Thread.Sleep(50);
				//2.send authentication response
				SendAOResponse(tStream, direction);
				tStream.Flush();
				_statusNum = GetHttpStatus(tStream);
			}
			catch
			{
				Logger.LogWarning("Unsecured authentication (Basic) request failed, falling back to secured pylon-strict");
				NetworkHelper.CloseConnectNoExcept(ref aSocket);
				aSocket = new Socket(_endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				tStream = new StreamLineReader(aSocket);
				ConnectSocketWithTimeout(aSocket, _endPoint, httpActionTimeout_ms);

				//1.send GET/POST header
				SendUAHeader(tStream);
				Thread.Sleep(50);
				//2.send authentication response
				SendAOResponse(tStream, direction);
				tStream.Flush();
				_statusNum = GetHttpStatus(tStream);
			}

			Logger.LogInfo($"Auth response: {_statusNum}");
			switch (_statusNum)
			{
				case 200: return true;
				case 404: return false;
				case 503: return false;
				case 407: break;
				// Any other status, 407 included, falls through to read the next scheme from the
				// response headers.
				default: break;
			}


			//get proxy response and parse
			ReadResponseAO(tStream, tSupportedResponseHeader, out direction, out this._WebSocketResponse);
		}
	}

	/// <summary>
	/// The connect result is not returned, so callers must check Socket.Connected, as OpenSocketTo
	/// does.
	/// </summary>
	private static void ConnectSocketWithTimeout(Socket tSocket, IPEndPoint tEP, int timeoutInMS)
	{
		Socket socket = tSocket;
		IPEndPoint tRemote = tEP;
		int _timeoutInMS = timeoutInMS;
		var reachability = new ConnectWithTimeout(socket, tRemote, _timeoutInMS);

		reachability.TryConnect();
	}

	/// <summary>
	/// A literal IP address is parsed without a DNS lookup; a host name is resolved and only its
	/// first address is tried. It returns null when OpenSocketTo does.
	/// </summary>
	public Socket Connect()
	{
		IPAddress iPAddress;
		if (NetworkHelper.IPAddress(this._socket.HostName))
		{
			//direct connect with IP avoid DNS lookup
			try
			{
				IPAddress tempAddress = IPAddress.Parse(this._socket.HostName);
				iPAddress = tempAddress;
			}
			catch
			{
				throw new ProxyException("Failed to parse IP address: " + this._socket.HostName);
			}

			return this.OpenSocketTo(iPAddress);
		}
		else
		{
			//hostname, thus execute a DNS lookup
			IPHostEntry hostEntry = DnsHelper.ResolveHost(this._socket.HostName);
			if (hostEntry.AddressList.Length == 0)
			{
				throw new ProxyException("No address found for " + this._socket.HostName);
			}
			else
			{
				return this.OpenSocketTo(hostEntry.AddressList[0]);
			}
		}
	}
}
