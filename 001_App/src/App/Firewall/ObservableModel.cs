using System.ComponentModel;

namespace App.Firewall
{
	/// <summary>
	/// The base of the settings records the router pages bind to: a property raises its change under the name
	/// it gives, so the bound fields refresh.
	/// </summary>
	internal abstract class ObservableModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
