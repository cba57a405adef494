using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using App.Views;
using ControlCenter.ExternalAuthentication;
using Newtonsoft.Json;

internal sealed class HttpApiClient : ComponentHost, UrlReceiver
{
	private readonly CommandHost commandHost;

	private readonly string name;

	private string url;

	public Action UrlResolved;

	[DllImport("ControlCenter0.dll", EntryPoint = "HttpGet", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern bool HttpGet(int protocol, string host, int port, string path, string userName, string password, int timeout, string headers, string contentType, out int statusCode, [MarshalAs(UnmanagedType.BStr)] out string response);

	[DllImport("ControlCenter0.dll", EntryPoint = "HttpPost", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern bool HttpPost(int protocol, string host, int port, string path, string userName, string password, int timeout, string headers, string contentType, string body, out int statusCode, [MarshalAs(UnmanagedType.BStr)] out string response);

	private AutoResetEvent urlReceived = new AutoResetEvent(false);

	private object urlLock = new object();

	public HttpApiClient(CommandHost commandHost, string name)
	{
		this.commandHost = commandHost;
		this.name = name;
	}

	private string GetUrl()
	{
		// The lock makes concurrent callers wait for a single lookup; only the first issues
		// RequestUrl, the rest then see the stored address.
		lock (urlLock)
		{
			if (!string.IsNullOrWhiteSpace(url))
			{
				return url;
			}
			RequestUrl();
			// Blocks until OnUrlReceived signals: the hub hands it the address, or no address where its
			// request cannot go out.
			urlReceived.WaitOne();
			return url;
		}
	}

	/// <summary>
	/// GETs the path below the web API's address and reads the JSON answer. An address CheckConnection
	/// refuses (it logs why) gives an invalid result without a text.
	/// </summary>
	public ValidationResult<T> Get<T>(string path)
	{
		return CheckConnection(path) ? Send<T>(path, null) : CreateResult<T>(false, 0, null);
	}

	/// <summary>POSTs the body as JSON to the path below the web API's address and reads the JSON answer.</summary>
	public ValidationResult<T> Post<T>(string path, object body)
	{
		return CheckConnection(path) ? Send<T>(path, body) : CreateResult<T>(false, 0, null);
	}

	/// <summary>The hub's reply with the web API's address (CommandHost's request).</summary>
	void UrlReceiver.OnUrlReceived(string value)
	{
		OnUrlReceived(value);
	}

	/// <summary>
	/// Sends the request through ControlCenter0 (https when the address says so, 30 s at most): a GET when
	/// there is no body, else a POST of the body as JSON. The status and the answer make the result.
	/// </summary>
	private ValidationResult<T> Send<T>(string path, object body)
	{
		Uri uri = new Uri(GetUrl());
		string target = uri.AbsolutePath.TrimEnd('/') + "/" + path.TrimStart('/');
		int protocol = uri.Scheme == Uri.UriSchemeHttps ? 1 : 0;
		int statusCode;
		string response;
		bool success = body == null
			? HttpGet(protocol, uri.Host, uri.Port, target, null, null, 30000, null, null, out statusCode, out response)
			: HttpPost(protocol, uri.Host, uri.Port, target, null, null, 30000, null, "application/json", JsonConvert.SerializeObject(body), out statusCode, out response);
		return CreateResult<T>(success, statusCode, response);
	}

	private void OnUrlReceived(string value)
	{
		// An empty reply keeps the previous address but still releases the waiter, so GetUrl can
		// return null or empty and CheckConnection then rejects it.
		SetUrl(value);
		urlReceived.Set();
		UrlResolved?.Invoke();
	}

	private void SetUrl(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}
		url = value;
	}

	private ValidationResult<T> CreateResult<T>(bool success, int statusCode, string response)
	{
		// Both the native call result and a 2xx status are needed before the body is parsed as
		// JSON; otherwise the raw response is kept as the error text.
		if (success && IsSuccessStatusCode(statusCode))
		{
			ValidationResult<T> result = new ValidationResult<T>();
			result.SetValid(true);
			result.SetValue(JsonConvert.DeserializeObject<T>(response));
			return result;
		}
		ValidationResult<T> failure = new ValidationResult<T>();
		failure.SetValid(false);
		failure.ErrorMessage = response;
		return failure;
	}

	/// <summary>
	/// Accepts 200 through 299 inclusive.
	/// </summary>
	private bool IsSuccessStatusCode(int statusCode)
	{
		if (statusCode < 200)
		{
			return false;
		}
		return statusCode <= 299;
	}

	private void RequestUrl()
	{
		commandHost.RequestWebApiUrl();
	}

	private bool CheckConnection(string path)
	{
		// Each GetUrl call below reads the stored address again; after the first lookup succeeds
		// they do not block.
		if (string.IsNullOrWhiteSpace(GetUrl()))
		{
			Logger.fif(ResourceStrings.blv(739814456));
			return false;
		}
		if (!GetUrl().StartsWith(ResourceStrings.blv(739815387), StringComparison.InvariantCultureIgnoreCase))
		{
			Logger.fif(ResourceStrings.blv(739815370) + GetUrl().TrimEnd('/') + ResourceStrings.blv(739815401) + path + ResourceStrings.blv(739815313));
			return false;
		}
		IPHostEntry hostEntry = null;
		Uri uri = null;
		try
		{
			uri = new Uri(GetUrl());
			hostEntry = DnsHelper.ResolveHost(uri.Host);
		}
		catch (Exception ex)
		{
			// A null host entry means the failure came from parsing the address or resolving the
			// host, so the host or raw address is logged rather than the exception text.
			if (hostEntry == null)
			{
				Logger.fif(ResourceStrings.blv(739815305) + (uri != null ? uri.Host : GetUrl()));
			}
			else
			{
				Logger.fif(ex.Message);
			}
			return false;
		}
		return true;
	}
}
