namespace App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// A pane of the shell that MainWindow builds once in CreatePages; no caller gives it content
    /// or reads anything from it.
    /// </summary>
    internal sealed partial class FooterPanel : UserControl
    {
        public FooterPanel()
        {
            InitializeComponent();
        }
    }
}
