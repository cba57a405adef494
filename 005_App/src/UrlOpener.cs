using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using LocalizationResources;

internal sealed partial class UrlOpener
{
    [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
    public static extern IntPtr ShellExecute(IntPtr hwnd, string operation, string file, string parameters, string directory, int showCommand);

    public OpenOutcome OpenUrl(AppSettings settings, ComponentUpdateInfo profile)
    {
        try
        {
            if (!IsInstallerUrl(profile.GetComponentUpdate().URL) || !IsInstallAllowed())
            {
                switch (settings.__n761a29c5656bab85c5cfd4ef())
                {
                    case MessageBoxes.DialogAnswer.iqu:
                        return OpenOutcome.Cancelled;
                    case MessageBoxes.DialogAnswer.iqv:
                        return OpenOutcome.Skipped;
                }

                return OpenInBrowser(profile.GetComponentUpdate().URL);
            }

            switch (settings.__n5a599785759adb9bc88fe1f6())
            {
                case MessageBoxes.DialogAnswer.iqu:
                    return OpenOutcome.Cancelled;
                case MessageBoxes.DialogAnswer.iqv:
                    return OpenOutcome.Skipped;
            }

            return DownloadAndRun(profile.GetComponentUpdate().URL, profile.GetUpdateContext());
        }
        catch (Exception ex)
        {
            Logger.LogError(StringResolver.fgm(1213792977) + ex.Message);
        }

        return OpenOutcome.Failed;
    }

    private bool IsInstallerUrl(string protocol)
    {
        return protocol.Trim().EndsWith(StringResolver.fgm(1213844289));
    }

    private bool IsWebUrl(string protocol)
    {
        if (string.IsNullOrEmpty(protocol))
        {
            Logger.LogError(StringResolver.fgm(1213792997));
            return false;
        }

        if (!Uri.TryCreate(protocol, UriKind.Absolute, out Uri validatedProtocol)
            || (validatedProtocol.Scheme != Uri.UriSchemeHttp
                && validatedProtocol.Scheme != Uri.UriSchemeHttps))
        {
            Logger.LogError(StringResolver.fgm(1213792831) + protocol + StringResolver.fgm(1213792860));
            return false;
        }

        return true;
    }

    private bool IsInstallAllowed()
    {
        try
        {
            bool flag = Environment.OSVersion.Version.Major >= 6
                ? OsFeatures.eip()
                : OsFeatures.eio();
            if (!flag)
            {
                Logger.LogInfo(StringResolver.fgm(1213792875));
            }

            return flag;
        }
        catch (Exception ex)
        {
            Logger.LogError(StringResolver.fgm(1213793240) + ex.Message);
        }

        return false;
    }

    private OpenOutcome OpenInBrowser(string protocol)
    {
        try
        {
            if (!IsWebUrl(protocol))
            {
                return OpenOutcome.Failed;
            }

            IntPtr result = ShellExecute(IntPtr.Zero, StringResolver.fgm(1213793270), protocol, null, null, 5);
            if (result.ToInt32() <= 32)
            {
                int errorCode = result.ToInt32();
                Logger.LogError(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        StringResolver.fgm(1213793259),
                        (object) errorCode,
                        (object) protocol));
                return OpenOutcome.Failed;
            }

            return OpenOutcome.Opened;
        }
        catch (Exception ex)
        {
            Logger.LogError(StringResolver.fgm(1213793032) + protocol + StringResolver.fgm(1213833975) + ex.Message);
        }

        return OpenOutcome.Failed;
    }

    private OpenOutcome DownloadAndRun(string protocol, SystemInfo password)
    {
        if (!IsWebUrl(protocol))
        {
            return OpenOutcome.Failed;
        }

        App.DownloadDialog dialog = new App.DownloadDialog(protocol, password.ToString());
        dialog.ShowDialog();
        if (!dialog.GetSucceeded())
        {
            if (dialog.IsCancelRequested())
            {
                return OpenOutcome.Cancelled;
            }

            return MessageBoxes.ShowYesNoCancel(
                StringResolver.fgm(1213793072) + Environment.NewLine + StringResolver.fgm(1213793146),
                App.ShellApplication.AppTitle + StringResolver.fgm(1213851913), IconKind.Question, false,
                StringResolver.fgm(1213849276), StringResolver.fgm(1213849270)) != MessageBoxResult.Yes
                ? OpenOutcome.Cancelled
                : OpenInBrowser(protocol);
        }

        try
        {
            Process.Start(dialog.GetTargetPath());
        }
        catch (Exception ex)
        {
            string text = StringResolver.fgm(1213792433) + dialog.GetTargetPath() +
                          StringResolver.fgm(1213797040);
            string text2 = text + StringResolver.fgm(1213833975) + ex.Message;
            Logger.LogError(text2);
            MessageBoxes.ShowChoice(text, AppResources.ProductName + StringResolver.fgm(1213793575), IconKind.Error,
                false, StringResolver.fgm(1213836329));
        }

        return OpenOutcome.Opened;
    }
}
