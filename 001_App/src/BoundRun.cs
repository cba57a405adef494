/*
 * Lets a text run take its text from a data binding: a change callback on the BoundText dependency
 * property copies each new value into the run's Text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

internal sealed class BoundRun : Run
{
    public static readonly DependencyProperty BoundTextProperty = DependencyProperty.Register(ResourceStrings.GetString(739824102), typeof(string), typeof(BoundRun), new PropertyMetadata(new PropertyChangedCallback(OnBoundTextChanged)));

    /// <summary>
    /// Runs on each value change, including the first bound value, and casts d to Run and the new
    /// value to string, so null clears the text.
    /// </summary>
    private static void OnBoundTextChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        ((Run)d).Text = (string)e.NewValue;
    }

    public string BoundText
    {
        get
        {
            return (string)this.GetValue(BoundTextProperty);
        }
        set
        {
            this.SetValue(BoundTextProperty, value);
        }
    }
}
