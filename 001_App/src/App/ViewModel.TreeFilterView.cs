/*
 * Nested TreeItem pairs a ProxyType value with a display name for a tree entry.
 */
using System.ComponentModel;

namespace App {
	internal sealed partial class ServerMessageHandler : INotifyPropertyChanged, IServerEventSink, IEventSource {

		internal sealed class TreeItem {
			public ProxyType Value { get; set; }

			private string displayName;
			public string DisplayName {
				get {
					return displayName;
				}
				// Stores any value, null included, and raises no change notification.
				set {
					displayName = value;
				}
			}
		}
	}
}
