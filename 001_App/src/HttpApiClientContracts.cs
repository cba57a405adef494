// The types HttpApiClient (HttpApiClient.cs) is declared with. ComponentHost is the web API as NewsNotifier,
// UpdateChecker and RecoveryService use it: a GET or a POST of a path below the web API's address, whose
// JSON answer comes back as a ValidationResult.
// CommandHost is the connection HttpApiClient asks for that address (RequestUrl): the server hub, which
// asks the access server; UrlReceiver is how the hub's reply hands the address back (OnUrlReceived).

internal interface ComponentHost
{
	ValidationResult<T> Get<T>(string path);

	ValidationResult<T> Post<T>(string path, object body);
}

internal interface UrlReceiver
{
	void OnUrlReceived(string value);
}

internal interface CommandHost
{
	void RequestWebApiUrl();
}
