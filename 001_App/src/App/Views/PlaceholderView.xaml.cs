using System.Windows.Controls;

namespace App.Views {
    /// <summary>
    /// Interaction logic for PlaceholderView.xaml
    /// </summary>
    internal sealed partial class PlaceholderView : UserControl
    {
        /// <summary>
        /// The view has no content or behaviour of its own.
        /// </summary>
        public PlaceholderView()
        {
            InitializeComponent();
        }
    }
}
