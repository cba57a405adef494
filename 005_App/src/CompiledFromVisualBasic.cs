/*
 * Swaps a handler's current state object, keeps session values in static fields, and turns
 * connection outcome kinds into message boxes plus a bool result. TransitionHandler replaces the
 * state on its inherited handler, calling that handler's epk and epi before installing a
 * ConnectedState. SessionStore is process-wide state that any caller can overwrite.
 */
#pragma warning disable

using System.Collections.Generic;

internal sealed class TransitionHandler : ActionHandlerBase
{
    public override void Initialize()
    {
        handler.CurrentState = new StateTransitionHandler(handler);
    }

    /// <summary>
    /// Both epk and epi run before ConnectedState is installed, so they still see the old state;
    /// Close differs only by skipping epk.
    /// </summary>
    public override void Refresh()
    {
        handler.epk();
        handler.epi();
        handler.CurrentState = new ConnectedState(handler);
    }

    public override void Close()
    {
        handler.epi();
        handler.CurrentState = new ConnectedState(handler);
    }
}

/// <summary>
/// Setters store the reference they are given, so later changes to a passed list show through
/// GetItems; getters return null until set.
/// </summary>
internal static class SessionStore
{
    private static string title;

    private static string description;

    private static List<FileEntry2> items;

    private static Device config;

    public static string GetTitle()
    {
        return title;
    }

    public static void SetTitle(string e)
    {
        title = e;
    }

    public static string GetDescription()
    {
        return description;
    }

    public static void SetDescription(string e)
    {
        description = e;
    }

    public static List<FileEntry2> GetItems()
    {
        return items;
    }

    public static void SetItems(List<FileEntry2> e)
    {
        items = e;
    }

    public static Device GetConfig()
    {
        return config;
    }

    public static void SetConfig(Device e)
    {
        config = e;
    }
}

internal static class MessageService
{
    /// <summary>
    /// True only for OtherConnectionFailure, OtherConnectionUnsupported and ClientSucceeded; any
    /// other kind, listed or not, gives false. Four kinds show a message first.
    /// </summary>
    public static bool HandleStatus(string e, MessageKind t)
    {
        switch (t)
        {
            case MessageKind.TestModeConnectionFailed:
                return false;
            case MessageKind.CurrentPCAlreadyConnected:
                ShowInformation(e, StringResolver.fgm(1213792484));
                return false;
            case MessageKind.ClientConnectionFailed:
                ShowInformation(e, StringResolver.fgm(1213792327) + LocalizationResources.AppResources.ProductName + StringResolver.fgm(1213792353));
                return false;
            case MessageKind.ClientInvalidConnectionCode:
                ShowInformation(e, StringResolver.fgm(1213792327) + LocalizationResources.AppResources.ProductName + StringResolver.fgm(1213792686));
                return false;
            case MessageKind.OtherConnectionFailure:
                ShowMessage(e, StringResolver.fgm(1213792749) + LocalizationResources.AppResources.ProductName + StringResolver.fgm(1213792527), IconKind.ErrorIcon);
                return true;
            case MessageKind.OtherConnectionUnsupported:
            case MessageKind.ClientSucceeded:
                return true;
            case MessageKind.ConnectionCancelled:
                return false;
            default:
                return false;
        }
    }

    private static void ShowInformation(string e, string t)
    {
        ShowMessage(e, t, IconKind.InformationalIcon);
    }

    /// <summary>
    /// The text e gets a resolved suffix appended before both strings go to ShowChoice.
    /// </summary>
    private static void ShowMessage(string e, string t, IconKind icon)
    {
        MessageBoxes.ShowChoice(t, e + StringResolver.fgm(1213836347), icon, false, StringResolver.fgm(1213836329));
    }
}

/// <summary>
/// Every method body is empty, so calls have no effect.
/// </summary>
internal sealed class ViewHandler
{
    public void Refresh()
    {
    }

    public void Update(ProgressInfo e)
    {
    }

    public void Close()
    {
    }
}
