using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// The search box of MainView (SearchField): the text its Enter key and filter toggles filter the
    /// directory tree by.
    /// </summary>
    internal sealed class SearchInput : TextBox
    {
    }
}
