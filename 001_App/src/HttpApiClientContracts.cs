// Types HttpApiClient (HttpApiClient.cs) is declared with, which no part of the source holds, written from
// their callers. NewsNotifier and UpdateChecker take the client as a ComponentHost and HttpApiClient also
// implements va; none of them calls a member of either. CommandHost is the connection HttpApiClient asks for
// its server address (RequestUrl): the one member it calls. The class behind it, the server hub, is not in
// the source, so this is the contract it is handed by.

internal interface ComponentHost
{
}

internal interface va
{
}

internal interface CommandHost
{
	void __nc45b9fb27dc291860eb2f1ac();
}
