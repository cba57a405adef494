using System;
using System.Collections.Generic;

/// <summary>
/// The items (warning notices, ControlCenter.ItemVisibilityId) the user has hidden in this run. The domain
/// settings (LicenseSettings) ask it whether their licence warning may show and listen for changes, so the
/// warning hides as soon as its item does.
/// </summary>
internal sealed class ControlCenterService
{
  private static readonly ControlCenterService instance = new ControlCenterService();
  private readonly HashSet<ControlCenter.ItemVisibilityId> hiddenItems = new HashSet<ControlCenter.ItemVisibilityId>();

  private event EventHandler ItemVisibilityChanged;

  public static ControlCenterService GetInstance() => instance;

  public void AddItemVisibilityChangedHandler(EventHandler handler) => this.ItemVisibilityChanged += handler;

  public bool IsItemVisible(ControlCenter.ItemVisibilityId id) => !this.hiddenItems.Contains(id);

  /// <summary>Hides the item; listeners hear of it only when it was visible before.</summary>
  public void HideItem(ControlCenter.ItemVisibilityId id)
  {
    if (this.hiddenItems.Add(id))
      this.ItemVisibilityChanged?.Invoke(this, EventArgs.Empty);
  }
}
