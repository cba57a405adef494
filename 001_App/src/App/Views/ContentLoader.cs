using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FirstFloor.ModernUI.Windows;

namespace App.Views
{
    /// <summary>
    /// Serves the shell's frame and tab (MainWindow.ContentLoader) with the pages MainWindow built
    /// once in CreatePages, so a page keeps its state between visits. A page's URI names its layout
    /// file, which is named after the page's class (/ControlCenter;component/views/diagnosticlogviewerview.xaml
    /// is DiagnosticLogViewerView's); a URI no built page matches is loaded from the assembly.
    /// </summary>
    internal sealed class ContentLoader : IContentLoader
    {
        private readonly MainWindow window;

        public ContentLoader(MainWindow window)
        {
            this.window = window;
        }

        public Task<object> LoadContentAsync(Uri uri, CancellationToken cancellationToken)
        {
            string name = Path.GetFileNameWithoutExtension(uri.OriginalString);
            object page = Pages().FirstOrDefault(p => p != null && string.Equals(p.GetType().Name, name, StringComparison.OrdinalIgnoreCase));
            return Task.FromResult(page ?? Application.LoadComponent(uri));
        }

        private IEnumerable<object> Pages()
        {
            yield return window.homePage;
            yield return window.sidebarPanel;
            yield return window.toolbarPanel;
            yield return window.contentListView;
            yield return window.detailPanel;
            yield return window.statusBar;
            yield return window.headerPanel;
            yield return window.footerPanel;
            yield return window.contentHost;
            yield return window.menuPanel;
            yield return window.settingsPanel;
            yield return window.aboutPanel;
            yield return window.progressPanel;
            yield return window.statePanel;
            yield return window.servicePanel;
            yield return window.helpPanel;
            yield return window.filterPanel;
            yield return window.recordPanel;
            yield return window.reportPanel;
            yield return window.exportPanel;
        }
    }
}
