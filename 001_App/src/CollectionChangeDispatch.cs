using System;

/// <summary>
/// Pairs a dispatcher with the callback that should receive collection change arguments. Both can
/// be replaced after construction through the setters. Neither is checked for null.
/// </summary>
internal sealed class CollectionChangeDispatch
{
    private System.Windows.Threading.Dispatcher dispatcher;
    private Action<System.Collections.Specialized.NotifyCollectionChangedEventArgs> callback;

    public CollectionChangeDispatch(System.Windows.Threading.Dispatcher dispatcher, Action<System.Collections.Specialized.NotifyCollectionChangedEventArgs> callback)
    {
        SetDispatcher(dispatcher);
        SetCallback(callback);
    }

    public System.Windows.Threading.Dispatcher GetDispatcher() { return dispatcher; }
    public void SetDispatcher(System.Windows.Threading.Dispatcher value) { dispatcher = value; }
    public Action<System.Collections.Specialized.NotifyCollectionChangedEventArgs> GetCallback() { return callback; }
    public void SetCallback(Action<System.Collections.Specialized.NotifyCollectionChangedEventArgs> value) { callback = value; }
}
