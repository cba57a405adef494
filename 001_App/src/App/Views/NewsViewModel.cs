using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ControlCenter.APIClient;

namespace App.Views
{
    /// <summary>
    /// The product news the login page's news panel lists (NewsPanel, whose links open in the browser).
    /// The news come from the web API's news service through NewsNotifier, whose worker is not in this
    /// source, nor are the web API client's requests, so nothing fetches news here yet.
    /// </summary>
    internal sealed class NewsViewModel
    {
        public ObservableCollection<ProductNews> News { get; } = new ObservableCollection<ProductNews>();

        /// <summary>
        /// Called each time the login page is shown: lists the news again, newest first, so each item
        /// takes its place by date and its date text is read again.
        /// </summary>
        public void RefreshNewsIndicators()
        {
            List<ProductNews> items = News.OrderByDescending(item => item.Date).ToList();
            News.Clear();
            foreach (ProductNews item in items)
            {
                News.Add(item);
            }
        }
    }
}
