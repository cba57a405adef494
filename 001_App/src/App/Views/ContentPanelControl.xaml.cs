namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// An empty pane of the shell that MainWindow builds once in CreatePages.
    /// </summary>
    internal sealed partial class ContentPanelControl : UserControl
    {
        public ContentPanelControl()
        {
            InitializeComponent();
        }
    }
}
