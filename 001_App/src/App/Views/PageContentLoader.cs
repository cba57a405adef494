using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FirstFloor.ModernUI.Windows;

namespace App.Views
{
    /// <summary>
    /// Serves the device window's frame (DeviceWindow.ContentLoader) with the pages the window built once
    /// in SetupDataContexts, so a page keeps its state between visits. The window's links and
    /// NavigateToPage name its pages by the /Appz/*.xaml URIs, and each URI is mapped to the window's
    /// page that does its job: the panel login (the PHMI view model's login link, the
    /// first ePortal link) and the panel screen (its app link), the
    /// data logger, the VPN status, the serial port, USB, system info, processes, the file explorer (also
    /// the micro devices' File Explorer entry, the logger menu), the remote desktop and the chat, and the
    /// three pages of the connection's states, connecting, waiting and ended (the device menu). A URI no
    /// page matches is loaded from the assembly.
    /// </summary>
    internal sealed class PageContentLoader : IContentLoader
    {
        private readonly DeviceWindow window;

        public PageContentLoader(DeviceWindow window)
        {
            this.window = window;
        }

        public Task<object> LoadContentAsync(Uri uri, CancellationToken cancellationToken)
        {
            object page = PageOf(uri.OriginalString);
            return Task.FromResult(page ?? Application.LoadComponent(uri));
        }

        private object PageOf(string uri)
        {
            switch (uri)
            {
                case "/Appz/PhmiFileUploadMenu.xaml":
                    return window.PagesView;
                case "/Appz/PhmiPagesMenu.xaml":
                    return window.PagesMenu;
                case "/Appz/LogDisplay.xaml":
                    return window.DataloggerPanel;
                case "/Appz/RemoteAccessVPNDisplay.xaml":
                    return window.SettingsView;
                case "/Appz/RemoteSerialCOMDisplay.xaml":
                    return window.FilesView;
                case "/Appz/RemoteUSBDisplay.xaml":
                    return window.DiagnosticsView;
                case "/Appz/SystemInfoDisplay.xaml":
                    return window.SummaryView;
                case "/Appz/ProcessViewDisplay.xaml":
                    return window.StatusView;
                case "/Appz/FileExplorerDisplay.xaml":
                case "/Appz/LoggerMenu.xaml":
                    return window.OverviewView;
                case "/Appz/RemoteDesktopDisplay.xaml":
                    return window.RemoteView;
                case "/Appz/ChatDisplay.xaml":
                    return window.ToolbarPanel;
                case "/Appz/ConnectingDisplay.xaml":
                    return window.HeaderView;
                case "/Appz/WaitingDisplay.xaml":
                    return window.InfoView;
                case "/Appz/DeviceMenu.xaml":
                    return window.TabsView;
                default:
                    return null;
            }
        }
    }
}
