/*
 * Code-behind for a WPF user control that does nothing beyond loading its markup-defined content.
 */
namespace App.Management
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    internal sealed partial class LoadablePanel : UserControl
    {
        public LoadablePanel()
        {
            // Must run first, because named elements from the markup are null until it does.
            this.InitializeComponent();
        }
    }
}
