/*
 * Event argument that carries one PacketFilter2 result, fixed at construction and read through
 * GetResult.
 */
using System;

internal sealed class ResultEventArgs : EventArgs
{
    private readonly PacketFilter2 _result;

    public ResultEventArgs(PacketFilter2 result)
    {
        this._result = result;
    }

    public PacketFilter2 GetResult()
    {
        var _result = this._result;

        return _result;
    }
}
