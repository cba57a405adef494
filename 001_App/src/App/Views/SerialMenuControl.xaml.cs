using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// A page of the device window (DeviceWindow.TabsView) over the device session, its DataContext.
    /// </summary>
    internal sealed partial class SerialMenuControl : UserControl
    {
        public SerialMenuControl()
        {
            InitializeComponent();
        }
    }
}
