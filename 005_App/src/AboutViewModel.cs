/*
 * Turns the result of opening a URL through UrlOpener into a message kind for the caller. It also
 * shows two information dialogs built from resource strings: one with the product name, and one
 * that adds the changelog and the update context from the ComponentUpdateInfo passed to the
 * constructor.
 */
using System;
using LocalizationResources;

internal sealed class AboutViewModel : ModelBase, AppSettings
{
    private readonly ComponentUpdateInfo updateInfo;

    public AboutViewModel(ComponentUpdateInfo updateInfo)
    {
      this.updateInfo = updateInfo;
    }

    public MessageKind GetPlatform()
    {
      UrlOpener opener = new UrlOpener();
      // UrlOpener gets this view model as AppSettings along with the update info. Only Opened maps
      // to MessageKind.None, and each other outcome maps to its own message.
      switch (opener.OpenUrl(this, updateInfo))
      {
        case UrlOpener.OpenOutcome.NotSupported:
          return MessageKind.UrlNotSupported;
        case UrlOpener.OpenOutcome.Failed:
          return MessageKind.UrlOpenFailed;
        case UrlOpener.OpenOutcome.Opened:
          return MessageKind.None;
        case UrlOpener.OpenOutcome.Cancelled:
          return MessageKind.UrlOpenCancelled;
        default:
          // Any outcome outside the four listed cases ends up here and throws instead of returning
          // a message.
          throw new ArgumentOutOfRangeException(StringResolver.fgm(1213793402));
      }
    }

    public MessageBoxes.DialogAnswer CreateNameDialog()
    {
      return MessageBoxes.ShowAnswer(
        StringResolver.fgm(1213793563) + AppResources.ProductName + StringResolver.fgm(1213793538),
        AppResources.ProductName + StringResolver.fgm(1213793575),
        IconKind.Information,
        false);
    }

    public MessageBoxes.DialogAnswer CreateChangelogDialog()
    {
      // The changelog text and the update context fill a resolved format string, and the result is
      // appended to the dialog body.
      string changelog = string.Format(StringResolver.fgm(1213792912), AppResources.ProductChangelog, updateInfo.GetUpdateContext());
      return MessageBoxes.ShowAnswer(
        StringResolver.fgm(1213793613) + AppResources.ProductName + StringResolver.fgm(1213793634) + changelog,
        AppResources.ProductName + StringResolver.fgm(1213793575),
        IconKind.Information,
        false);
    }
}
