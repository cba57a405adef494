using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;

internal static partial class ItemsControlExtensions
{
  /// <summary>
  /// Reports whether the control lets more than one item be selected at once; any other
  /// ItemsControl counts as single-select.
  /// </summary>
  public static bool IsMultiSelectEnabled(this System.Windows.Controls.ItemsControl itemsControl)
  {
    // MultiSelector keeps its multi-select switch non-public, so it is read by reflection; this
    // throws if the property is absent on the runtime type.
    if (itemsControl is System.Windows.Controls.Primitives.MultiSelector)
      return (bool) itemsControl.GetType().GetProperty(ResourceStrings.blv(739848238), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(itemsControl, null);
    // Both Multiple and Extended count as multi-select here.
    return itemsControl is System.Windows.Controls.ListBox && ((System.Windows.Controls.ListBox) itemsControl).SelectionMode != SelectionMode.Single;
  }

  /// <summary>
  /// Returns null when bxw yields no container type for this control, so callers must handle null.
  /// </summary>
  public static System.Windows.UIElement GetItemContainerAncestor(
    this System.Windows.Controls.ItemsControl itemsControl,
    System.Windows.UIElement element)
  {
    System.Type type = bxw(itemsControl);
    return type != null ? (System.Windows.UIElement) aqn.jov(element, type) : null;
  }

  /// <summary>
  /// Point is in the control's own coordinates; a hit on empty space or on something outside any
  /// item container gives null.
  /// </summary>
  public static System.Windows.UIElement GetContainerAt(
    this System.Windows.Controls.ItemsControl itemsControl,
    System.Windows.Point point)
  {
    System.Windows.UIElement hitTestElt = itemsControl.InputHitTest(point) as System.Windows.UIElement;
    if (hitTestElt != null)
      return itemsControl.GetItemContainerAncestor(hitTestElt);
    return null;
  }

  /// <summary>
  /// Finds the item container nearest to the point along a line through the whole control, so a gap
  /// between items or a point past the last one still resolves to an item.
  /// </summary>
  public static System.Windows.UIElement GetContainerAlongLine(
    this System.Windows.Controls.ItemsControl itemsControl,
    System.Windows.Point point,
    System.Windows.Controls.Orientation orientation)
  {
    HitTestCollector hitTestCollector = new HitTestCollector();
    hitTestCollector.TargetType = bxw(itemsControl);
    if (hitTestCollector.TargetType != null)
    {
      // A Horizontal line runs the full width at point.Y; a Vertical line runs the full height at
      // point.X.
      LineGeometry lineGeometry;
      switch (orientation)
      {
        case System.Windows.Controls.Orientation.Horizontal:
          lineGeometry = new LineGeometry(new System.Windows.Point(0.0, point.Y), new System.Windows.Point(itemsControl.RenderSize.Width, point.Y));
          break;
        case System.Windows.Controls.Orientation.Vertical:
          lineGeometry = new LineGeometry(new System.Windows.Point(point.X, 0.0), new System.Windows.Point(point.X, itemsControl.RenderSize.Height));
          break;
        default:
          // Only reachable with an enum value outside Horizontal and Vertical.
          throw new ArgumentException(ResourceStrings.blv(739849163));
      }
      // Containers are collected in hit-test order and can repeat when several visuals in one
      // container are hit; GetClosestElement keeps only the first nearest one.
      hitTestCollector.Hits = new List<DependencyObject>();
      VisualTreeHelper.HitTest(itemsControl, null, new HitTestResultCallback(hitTestCollector.OnHitTest), new GeometryHitTestParameters(lineGeometry));
      return GetClosestElement(itemsControl, hitTestCollector.Hits, point, orientation);
    }
    return null;
  }

  /// <summary>
  /// Clearing first makes the selector drop any other selected items before the new one is set,
  /// leaving exactly one selected. TreeView is left unchanged because its SelectedItem cannot be
  /// set.
  /// </summary>
  public static void SetSingleSelection(this System.Windows.Controls.ItemsControl itemsControl, object item)
  {
    if (itemsControl is System.Windows.Controls.Primitives.MultiSelector)
    {
      ((System.Windows.Controls.Primitives.MultiSelector) itemsControl).SelectedItem = null;
      ((System.Windows.Controls.Primitives.MultiSelector) itemsControl).SelectedItem = item;
    }
    else if (itemsControl is System.Windows.Controls.ListBox)
    {
      ((System.Windows.Controls.ListBox) itemsControl).SelectedItem = null;
      ((System.Windows.Controls.ListBox) itemsControl).SelectedItem = item;
    }
    else if (!(itemsControl is System.Windows.Controls.TreeView) && itemsControl is System.Windows.Controls.Primitives.Selector)
    {
      ((System.Windows.Controls.Primitives.Selector) itemsControl).SelectedItem = null;
      ((System.Windows.Controls.Primitives.Selector) itemsControl).SelectedItem = item;
    }
  }

  /// <summary>
  /// Never returns null, but single-select controls yield a one-element sequence that may hold null
  /// when nothing is selected.
  /// </summary>
  public static IEnumerable GetSelectedItems(this System.Windows.Controls.ItemsControl itemsControl)
  {
    if (itemsControl is System.Windows.Controls.Primitives.MultiSelector)
      return ((System.Windows.Controls.Primitives.MultiSelector) itemsControl).SelectedItems;
    if (itemsControl is System.Windows.Controls.ListBox)
    {
      System.Windows.Controls.ListBox listBox = (System.Windows.Controls.ListBox) itemsControl;
      return listBox.SelectionMode == SelectionMode.Single ? (IEnumerable) Enumerable.Repeat<object>(listBox.SelectedItem, 1) : listBox.SelectedItems;
    }
    return itemsControl is System.Windows.Controls.TreeView ? Enumerable.Repeat<object>(((System.Windows.Controls.TreeView) itemsControl).SelectedItem, 1) : (itemsControl is System.Windows.Controls.Primitives.Selector ? Enumerable.Repeat<object>(((System.Windows.Controls.Primitives.Selector) itemsControl).SelectedItem, 1) : Enumerable.Empty<object>());
  }

  /// <summary>
  /// Selectors outside the multi-select branches are compared by reference on SelectedItem.
  /// </summary>
  public static bool IsItemSelected(this System.Windows.Controls.ItemsControl itemsControl, object item)
  {
    if (itemsControl is System.Windows.Controls.Primitives.MultiSelector)
      return ((System.Windows.Controls.Primitives.MultiSelector) itemsControl).SelectedItems.Contains(item);
    return itemsControl is System.Windows.Controls.ListBox ? ((System.Windows.Controls.ListBox) itemsControl).SelectedItems.Contains(item) : (itemsControl is System.Windows.Controls.TreeView ? ((System.Windows.Controls.TreeView) itemsControl).SelectedItem == item : itemsControl is System.Windows.Controls.Primitives.Selector && ((System.Windows.Controls.Primitives.Selector) itemsControl).SelectedItem == item);
  }

  /// <summary>
  /// Controls that are neither MultiSelector nor ListBox, including TreeView, are left unchanged.
  /// </summary>
  public static void SetItemSelected(this System.Windows.Controls.ItemsControl itemsControl, object item, bool selected)
  {
    if (itemsControl is System.Windows.Controls.Primitives.MultiSelector)
    {
      System.Windows.Controls.Primitives.MultiSelector multiSelector = (System.Windows.Controls.Primitives.MultiSelector) itemsControl;
      if (selected)
      {
        // In single-select mode SelectedItem is set instead, replacing the current selection.
        if (multiSelector.IsMultiSelectEnabled())
          multiSelector.SelectedItems.Add(item);
        else
          multiSelector.SelectedItem = item;
      }
      else
        multiSelector.SelectedItems.Remove(item);
    }
    else
    {
      if (!(itemsControl is System.Windows.Controls.ListBox))
        return;
      System.Windows.Controls.ListBox listBox = (System.Windows.Controls.ListBox) itemsControl;
      if (selected)
      {
        if (listBox.SelectionMode != SelectionMode.Single)
          listBox.SelectedItems.Add(item);
        else
          listBox.SelectedItem = item;
      }
      else
        listBox.SelectedItems.Remove(item);
    }
  }

  /// <summary>
  /// Distance is measured only along the line's axis, from the point to the container's top-left
  /// corner. Example: horizontal, point.X 120, containers at X 0 and 100 give distances 120 and 20,
  /// so the second wins. Returns null when hits holds no UIElement.
  /// </summary>
  private static System.Windows.UIElement GetClosestElement(
    System.Windows.Controls.ItemsControl itemsControl,
    List<DependencyObject> hits,
    System.Windows.Point point,
    System.Windows.Controls.Orientation orientation)
  {
    System.Windows.UIElement uiElement1 = null;
    double num1 = double.MaxValue;
    foreach (DependencyObject dependencyObject in hits)
    {
      System.Windows.UIElement uiElement2 = dependencyObject as System.Windows.UIElement;
      if (uiElement2 != null)
      {
        // Throws if the element is not a visual descendant of itemsControl.
        System.Windows.Point elementPoint = uiElement2.TransformToAncestor(itemsControl).Transform(new System.Windows.Point(0.0, 0.0));
        double num2 = double.MaxValue;
        switch (orientation)
        {
          case System.Windows.Controls.Orientation.Horizontal:
            num2 = Math.Abs(point.X - elementPoint.X);
            break;
          case System.Windows.Controls.Orientation.Vertical:
            num2 = Math.Abs(point.Y - elementPoint.Y);
            break;
        }
        // Strict less-than keeps the earliest hit when distances tie.
        if (num2 < num1)
        {
          uiElement1 = uiElement2;
          num1 = num2;
        }
      }
    }
    return uiElement1;
  }

  private sealed class HitTestCollector
  {
    public Type TargetType;
    public List<DependencyObject> Hits;

    /// <summary>
    /// Maps each raw visual hit to its enclosing container of TargetType; always continues so every
    /// element under the line is visited.
    /// </summary>
    internal HitTestResultBehavior OnHitTest(HitTestResult result)
    {
      DependencyObject dependencyObject = aqn.jov(result.VisualHit, TargetType);
      if (dependencyObject != null)
        Hits.Add(dependencyObject);
      return HitTestResultBehavior.Continue;
    }
  }
}
