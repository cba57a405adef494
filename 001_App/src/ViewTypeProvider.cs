using System;

/// <summary>
/// Returns the view types this module shows, without creating instances.
/// </summary>
internal sealed class ViewTypeProvider
{
    public static Type GetPrimaryViewType() { return typeof(SharingView); }
    public static Type GetSecondaryViewType() { return typeof(ArrowAdorner); }
}
