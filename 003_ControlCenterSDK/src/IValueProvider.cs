// Split out of InternalContracts.cs so that the router configurator can compile the string decoder's
// support (StringDecoderSupport.cs) by Link without the rest of the contracts.
internal interface IValueProvider<T> : IDataSource, INotifyingSource
{
    T GetValue();
}
