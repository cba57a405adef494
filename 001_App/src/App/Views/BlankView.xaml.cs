namespace App.Views
{
    using System.Windows.Controls;

    internal sealed partial class BlankView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the BlankView class.
        /// </summary>
        public BlankView()
        {
            // Loads the empty markup; this view has no content or behaviour of its own.
            InitializeComponent();
        }
    }
}
