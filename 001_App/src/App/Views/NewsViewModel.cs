using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ControlCenter.APIClient;

namespace App.Views
{
    /// <summary>
    /// The product news the login page's news panel lists (NewsPanel, whose links open in the browser),
    /// read from the web API (ShellApplication.GetConfiguration) by NewsNotifier.
    /// </summary>
    internal sealed class NewsViewModel
    {
        private readonly NewsNotifier notifier = new NewsNotifier(ShellApplication.GetConfiguration());

        public ObservableCollection<ProductNews> News { get; } = new ObservableCollection<ProductNews>();

        public NewsViewModel()
        {
            notifier.AddNewsHandler(OnNewsReceived);
            notifier.AddMessageHandler(Logger.Error);
        }

        /// <summary>Called each time the login page is shown: reads the news again.</summary>
        public void RefreshNewsIndicators()
        {
            notifier.StartWorker();
        }

        /// <summary>The list read replaces the one shown, newest first, on the UI thread.</summary>
        private void OnNewsReceived(List<ProductNews> items)
        {
            AppDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
            {
                News.Clear();
                foreach (ProductNews item in items.OrderByDescending(item => item.Date))
                {
                    News.Add(item);
                }
            }));
        }
    }
}
