/*
 * Event data carrying one GrantType value, set at construction and returned unchanged by
 * GetRouter.
 */
using System;

internal sealed class RouterEventArgs : EventArgs
{
    readonly GrantType grantType;
    public RouterEventArgs(GrantType mdl)
    {
        grantType = mdl;
    }

    public GrantType GetRouter()
    {
        return (grantType);
    }
}
