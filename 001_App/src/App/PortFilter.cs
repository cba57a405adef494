using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

/// <summary>
/// A port box of the packet-filter rule editor (FilterRuleDialog): the port typed, 0 to 65535, or null while
/// the text is not one. Every edit tells the editor that the port and its validity may have changed, so it
/// checks the rule again.
/// </summary>
internal sealed class PortFilter : TextBox, INotifyPropertyChanged
{
    public PortFilter()
    {
        MaxLength = 5;
    }

    public ushort? PortNumber
    {
        get
        {
            ushort port;
            if (ushort.TryParse(Text, NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                return port;
            }
            return null;
        }
        set
        {
            Text = value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
        }
    }

    public bool IsValid
    {
        get { return PortNumber.HasValue; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        RaisePropertyChanged("PortNumber");
        RaisePropertyChanged("IsValid");
    }

    private void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
