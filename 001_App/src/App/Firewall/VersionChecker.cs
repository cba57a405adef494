using App.Views;

/// <summary>
/// The product update check the server hub hands its checks to (ServerManager.VersionController), written
/// from its callers as HttpApiClientContracts.cs writes the contracts of HttpApiClient: the hub only asks it
/// to check the release channel, and says whether the update is mandatory. UpdateChecker
/// (001_App/src/UpdateChecker.cs) has this member (BeginDownload), but its check job (DownloadJob.Run) and the
/// types it shows the update with are in no part, so it is not built and nothing is set as the hub's checker
/// yet.
/// </summary>
internal interface VersionChecker
{
    void BeginDownload(ReleaseChannel channel, bool mandatory);
}
