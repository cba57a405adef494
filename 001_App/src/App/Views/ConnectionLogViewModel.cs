using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace App.Views
{
    /// <summary>
    /// The connection details page's state (DiagnosticLogViewerView, MainWindow.filterPanel): the
    /// connection the user opened from the history (ConnectionLogPage puts a copy of its row in
    /// CurrentConnectionList) and the events the server logged for it, which the details page lists
    /// and exports.
    /// </summary>
    internal sealed class ConnectionLogViewModel
    {
        public int ConnectionID { get; set; }

        public ObservableCollection<ConnectionInfo> CurrentConnectionList { get; } = new ObservableCollection<ConnectionInfo>();

        public ObservableCollection<ConnectionEvent> ConnectionEvents { get; } = new ObservableCollection<ConnectionEvent>();

        /// <summary>Forgets the connection shown before, its row and its events.</summary>
        public void Reset()
        {
            ConnectionID = 0;
            CurrentConnectionList.Clear();
            ConnectionEvents.Clear();
        }

        /// <summary>
        /// Asks the server for the events of ConnectionID. They arrive later through
        /// HandleLogsResponse, as DomainOperationLogViewModel's results do through HandleLoadResponse.
        /// </summary>
        public void RequestLogs()
        {
            ShellApplication.Manager.RequestConnectionLogs(ConnectionID);
        }

        /// <summary>Lists the events the server sent for the connection shown, in place of the ones listed before.</summary>
        internal void HandleLogsResponse(IEnumerable<ConnectionEvent> events)
        {
            ConnectionEvents.Clear();
            foreach (ConnectionEvent item in events)
            {
                ConnectionEvents.Add(item);
            }
        }
    }
}
