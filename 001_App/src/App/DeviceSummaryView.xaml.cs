/*
 * WPF user control code-behind whose only work is loading its layout from XAML.
 */
namespace App
{
    using System.Windows.Controls;

    /// <summary>
    /// Device summary view.
    /// </summary>
    internal sealed partial class DeviceSummaryView : UserControl
    {
        public DeviceSummaryView()
        {
            // Builds the XAML element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
