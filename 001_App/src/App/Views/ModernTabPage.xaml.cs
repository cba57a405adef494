namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// The shell's tab host: MainWindow gives its tab (MainTab) the window's content loader, so
    /// the pages it shows are the window's own page instances.
    /// </summary>
    internal sealed partial class ModernTabPage : UserControl
    {
        public ModernTabPage()
        {
            InitializeComponent();
        }
    }
}
