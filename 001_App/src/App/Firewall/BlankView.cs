/*
 * Code-behind for a user control that only loads its markup.
 */
namespace App.Firewall
{
    using System.Windows.Controls;

    internal sealed partial class BlankView : UserControl
    {
        public BlankView()
        {
            this.InitializeComponent();
        }
    }
}
