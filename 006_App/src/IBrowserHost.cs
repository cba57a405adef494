/*
 * Controls a browser: dispatching actions, opening, navigating, refreshing, closing and checking
 * URIs.
 */
using System;

internal interface IBrowserHost
{
    void Dispatch(Action action);

    bool IsOpen();

    bool CanNavigate(Uri uri);

    void Refresh();

    void Close();

    void Navigate(string url);

    bool TryOpen(string url);
}
