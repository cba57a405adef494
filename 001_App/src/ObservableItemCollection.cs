using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

/// <summary>
/// Collection that also reports a Reset whenever any contained item raises PropertyChanged.
/// </summary>
internal sealed class ObservableItemCollection<T0> : ObservableCollection<T0> where T0 : INotifyPropertyChanged
{
    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
        {
            foreach (object item in e.NewItems)
            {
                (item as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(this.OnItemPropertyChanged);
            }
        }
        if (e.OldItems != null)
        {
            foreach (object item in e.OldItems)
            {
                (item as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(this.OnItemPropertyChanged);
            }
        }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Any single item change is reported as a full Reset, so bound views rebuild entirely.
        this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
