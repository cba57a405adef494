/*
 * Builds information dialogs about an update and turns the result of opening the update's URL into
 * a message kind. Both dialog methods format their text with the stored update info's context.
 * MapResult passes this object and the update info to a new UrlOpener.
 */
using System;

internal sealed class AboutDialogBuilder : ModelBase, AppSettings
{
    private readonly ComponentUpdateInfo updateInfo;

    public AboutDialogBuilder(ComponentUpdateInfo updateInfo)
    {
        this.updateInfo = updateInfo;
    }

    public MessageKind MapResult()
    {
        UrlOpener opener = new UrlOpener();
        // Opened maps to Ok, Cancelled to Cancel, and NotSupported and Failed to None. Any other
        // outcome leaves the switch and reaches the throw below.
        switch (opener.OpenUrl(this, updateInfo))
        {
        default:
            break;
        case UrlOpener.OpenOutcome.Opened:
            return MessageKind.Ok;
        case UrlOpener.OpenOutcome.Cancelled:
            return MessageKind.Cancel;
        case UrlOpener.OpenOutcome.NotSupported:
        case UrlOpener.OpenOutcome.Failed:
            return MessageKind.None;
        }
        throw new ArgumentOutOfRangeException(StringResolver.Get(1213793402));
    }

    public MessageBoxes.DialogAnswer BuildProductMessage()
    {
        return MessageBoxes.ShowOkCancelAnswer(string.Format(StringResolver.Get(1213793385), LocalizationResources.AppResources.ProductName, updateInfo.GetUpdateContext()), LocalizationResources.AppResources.ProductName + StringResolver.Get(1213793705), IconKind.Information, false);
    }

    public MessageBoxes.DialogAnswer BuildChangelogMessage()
    {
        // The heading text matches BuildProductMessage, with a second formatted part naming the
        // changelog appended; caption and icon are the same.
        return MessageBoxes.ShowOkCancelAnswer(string.Format(StringResolver.Get(1213793385), LocalizationResources.AppResources.ProductName, updateInfo.GetUpdateContext()) + string.Format(StringResolver.Get(1213793742), LocalizationResources.AppResources.ProductChangelog, updateInfo.GetUpdateContext()), LocalizationResources.AppResources.ProductName + StringResolver.Get(1213793705), IconKind.Information, false);
    }
}
