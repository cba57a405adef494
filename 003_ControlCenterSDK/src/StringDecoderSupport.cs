using System;

// The runtime pieces that StringDecoder names: an integer sequence with its enumerator (IntRange,
// ISequenceSource, IValueProvider over IDataSource/INotifyingSource), the clock it reads and its flag set.
// They decode nothing: without its resource, DecodeString stops before it reaches them.

[Flags]
internal enum ReaderFlags
{
    None = 0,
}

/// <summary>Moves to the next value (IEnumerator.MoveNext).</summary>
internal interface IDataSource
{
    bool bvq();
}

/// <summary>Releases the enumerator (IDisposable.Dispose).</summary>
internal interface INotifyingSource
{
    void efn();
}

internal interface IValueProvider<T> : IDataSource, INotifyingSource
{
    T GetValue();
}

internal interface ISequenceSource<T>
{
    IValueProvider<T> GetEnumerator();
}

internal static partial class Clock
{
    public static long bzu()
    {
        return DateTime.Now.Ticks;
    }
}

namespace sc
{
    /// <summary>The integers from <see cref="dzm"/> up, <c>count</c> of them.</summary>
    internal sealed class IntRange : ISequenceSource<int>, IValueProvider<int>
    {
        private readonly int count;

        private int index = -1;

        public int dzm;

        public IntRange(int count)
        {
            this.count = count;
        }

        public IValueProvider<int> GetEnumerator()
        {
            return this;
        }

        public bool bvq()
        {
            return ++index < count;
        }

        public int GetValue()
        {
            return dzm + index;
        }

        public void efn()
        {
            index = count;
        }
    }
}
