namespace App.Views
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The notices the hub adds for the user (MainWindow.NotificationPanel; NotificationAdder adds to
    /// GetList).
    /// </summary>
    internal sealed class NotificationPanel
    {
        private readonly ObservableCollection<NotificationItem> notifications = new ObservableCollection<NotificationItem>();

        public ObservableCollection<NotificationItem> GetList()
        {
            return notifications;
        }
    }

    /// <summary>A page of the main window that a caller brings up (MainWindow.Navigation: the directory page).</summary>
    internal sealed class PageLink
    {
        private readonly MainWindow window;
        private readonly PageTarget page;

        public PageLink(MainWindow window, PageTarget page)
        {
            this.window = window;
            this.page = page;
        }

        public void Activate()
        {
            window.NavigateTo(page);
        }
    }
}
