using System;
using System.Threading;
using System.Windows;

internal sealed class ClipboardService
{
    private static ClipboardService instance;

    private static object syncRoot;

    static ClipboardService()
    {
        object obj = new object();
        syncRoot = obj;
    }

    private string lastText = string.Empty;

    public ClipboardService()
    {
    }

    public static ClipboardService GetInstance()
    {
        if (instance == null)
        {
            object obj = syncRoot;
            bool flag = false;
            try
            {
                object obj2 = obj;
                Monitor.Enter(obj2, ref flag);
                if (instance == null)
                {
                    instance = new ClipboardService();
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(obj);
                }
            }
        }

        return instance;
    }

    public void CopyText(string cmdPasswordText)
    {
        try
        {
            Clipboard.SetText(cmdPasswordText);
            lastText = cmdPasswordText;
        }
        catch (Exception ex)
        {
            Logger.LogError(StringResolver.fgm(1213835977) + ex.Message);
        }
    }

    private void SyncFromClipboard(Device device)
    {
        try
        {
            string text = Clipboard.GetText(TextDataFormat.Text);
            if (text != null && text.Length > 1500000L)
            {
                return;
            }

            if (text != null && lastText != text)
            {
                device.gwx(text);
                lastText = text;
            }
            else
            {
                device.gwy();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(StringResolver.fgm(1213836001) + ex.Message);
        }
    }

    public void CheckClipboard(Device profileObservableCollection)
    {
        Device device = profileObservableCollection;
        SyncFromClipboard(device);
    }

    public void ClearTarget(Device profilePasswordHolders)
    {
        Device device = profilePasswordHolders;
        device.gwz();
    }
}
