using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace Administration
{
  internal sealed partial class RemoteSessionPage : UserControl, IContent
  {
    /// <summary>
    /// Raised after each toggle of the side panel.
    /// </summary>
    internal delegate void PanelToggledHandler();

    public RemoteSessionPage()
    {
      InitializeComponent();

      // Focus is moved to the device display each time it becomes visible.
      Toolbar.DeviceDisplay.IsVisibleChanged += delegate(object sender, DependencyPropertyChangedEventArgs args)
        {
          if (args.NewValue as bool? == true)
            Toolbar.DeviceDisplay.Focus();
        };
    }

    private DeviceController _Device;
    public DeviceController Device
    {
      get { return _Device; }
      // Handlers are added on every non-null assignment and never removed, so assigning again to a
      // chat device attaches them a second time.
      set
      {
        _Device = value;
        Toolbar.Device = value;
        ScreenView.Device = value;

        if (Device != null)
        {
          if (Device.DeviceInfo.IsRemoteAccessChat)
          {
            ScreenView.ExpandButtonPressed += TogglePanel;
            Toolbar.ExpandButtonPressed += Toolbar_ExpandButtonPressed;
            Toolbar.ActionInvoked += TogglePanel;
          }
        }
      }
    }

    /// <summary>
    /// The toolbar expand button only opens the panel; it never collapses it.
    /// </summary>
    private void Toolbar_ExpandButtonPressed()
    {
      if (!_ChatSplitterExpanded)
        TogglePanel();
    }

    /// <summary>
    /// Flips the panel state, shows or hides the toolbar and splitter, and resizes the right
    /// column.
    /// </summary>
    public void TogglePanel()
    {
      _ChatSplitterExpanded = !_ChatSplitterExpanded;
      Toolbar.Visibility = _ChatSplitterExpanded ? Visibility.Visible : Visibility.Collapsed;
      Splitter.Visibility = _ChatSplitterExpanded ? Visibility.Visible : Visibility.Collapsed;

      if (!_ChatSplitterExpanded)
      {
        // Keeps the width the user dragged to, so reopening restores it, for example 150 before
        // the first drag.
        _ChatColumnExpandedWidth = RightColumn.Width.Value;
        LeftColumn.Width = new GridLength(1, GridUnitType.Star);
        RightColumn.Width = new GridLength(0, GridUnitType.Pixel);
      }
      else
      {
        LeftColumn.Width = new GridLength(1, GridUnitType.Star);
        RightColumn.Width = new GridLength(_ChatColumnExpandedWidth, GridUnitType.Pixel);
      }

      if (PanelToggled != null)
        PanelToggled();
    }

    private bool _ChatSplitterExpanded;
    /// <summary>
    /// Width the right column gets the first time it opens, since it starts at zero in the layout.
    /// </summary>
    private double _ChatColumnExpandedWidth = 150;

    public PanelToggledHandler PanelToggled;

    #region IContent Members

    public void OnFragmentNavigation(FragmentNavigationEventArgs e)
    {
    }

    public void OnNavigatedFrom(NavigationEventArgs e)
    {
    }

    /// <summary>
    /// The remote display is initialised before the screen view and released after it, in reverse
    /// order.
    /// </summary>
    public void OnNavigatedTo(NavigationEventArgs e)
    {
      ScreenView.Device.RemoteDisplay.Init();
      ScreenView.Init();
      ScreenView.Focus();
    }

    public void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
      ScreenView.UnInit();
      ScreenView.Device.RemoteDisplay.UnInit();
    }

    #endregion
  }
}
