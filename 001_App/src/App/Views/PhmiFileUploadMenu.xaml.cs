using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// The ePortal upload page of the device window (DeviceWindow.PagesMenu, the first ePortal link), over
    /// the session's PHMI view model, its DataContext.
    /// </summary>
    internal sealed partial class PhmiFileUploadMenu : UserControl
    {
        public PhmiFileUploadMenu()
        {
            InitializeComponent();
        }
    }
}
