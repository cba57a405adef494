using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    internal sealed partial class IpAddressBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the four octet boxes in display order; index 0 is the first octet, and the other
        /// members rely on this order.
        /// </summary>
        private List<TextBox> octets;

        public IpAddressBox()
        {
            InitializeComponent();
            octets = new List<TextBox> { firstOctet, secondOctet, thirdOctet, fourthOctet };
            DataObject.AddPastingHandler(this, OnPasting);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.Text, autoConvert: true))
            {
                return;
            }

            string text = e.SourceDataObject.GetData(DataFormats.Text) as string;
            if (Regex.Match(text, StringTable.Get(739789144)).Success)
            {
                // Only a text that splits into exactly four parts is spread across the boxes; any
                // other count leaves them unchanged.
                string[] array = text.Split(new char[1] { '.' });
                if (array.Length == 4)
                {
                    firstOctet.Text = array[0];
                    secondOctet.Text = array[1];
                    thirdOctet.Text = array[2];
                    fourthOctet.Text = array[3];
                }
            }

            // The paste is always cancelled, even when it was applied, so the raw text never lands
            // in a single octet box; a non-matching paste is simply dropped.
            e.CancelCommand();
        }

        public uint? IPAddressAsUInt32
        {
            get
            {
                // Returns null instead of converting while any box is empty, non-numeric or above
                // 255.
                if (!IsValid)
                {
                    return null;
                }

                string text = string.Empty;
                foreach (TextBox item in octets)
                {
                    // Parts are joined with a separator between them but none before the first
                    // box, giving one dotted string for the conversion.
                    text = text + ((item == octets[0]) ? string.Empty : StringTable.Get(739807519)) + item.Text;
                }

                return FeatureFlags.IpToUInt32(text);
            }
            set
            {
                string[] array = ((!value.HasValue) ? string.Empty : FeatureFlags.UInt32ToIp(value.GetValueOrDefault())).Split(new char[1] { '.' });
                // A null value yields an empty string, which splits into one part, so the boxes
                // keep their current text.
                if (array.Length != 4)
                {
                    return;
                }

                for (int i = 0; i < 4; i++)
                {
                    octets[i].Text = array[i];
                }
            }
        }

        public byte[] IPAddressAsByteArray
        {
            get
            {
                uint? iPAddressAsUInt = IPAddressAsUInt32;
                if (!iPAddressAsUInt.HasValue)
                {
                    return null;
                }

                // BitConverter uses the machine's byte order, so on a little-endian machine the
                // least significant byte comes first.
                return BitConverter.GetBytes(iPAddressAsUInt.GetValueOrDefault());
            }
        }

        public bool IsValid
        {
            get
            {
                TextBox[] array = octets.ToArray();
                foreach (TextBox tb in array)
                {
                    uint result = 0u;
                    if (!TryParseOctet(tb, out result))
                    {
                        return false;
                    }

                    // A uint is never below zero, so only the upper bound of 255 can reject a
                    // parsed value.
                    if (result < 0u || result > 255u)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        private bool TryParseOctet(TextBox textBox, out uint value)
        {
            value = 0u;
            return uint.TryParse(textBox.Text, out value);
        }

        private void ClampOctet(TextBox textBox)
        {
            uint value = 0u;
            if (!TryParseOctet(textBox, out value))
            {
                // Text that does not parse, including an empty box, is replaced when the box loses
                // focus.
                textBox.Text = StringTable.Get(739809767);
                return;
            }

            if (value < 0u)
            {
                textBox.Text = StringTable.Get(739809767);
            }
            else if (value > 255u)
            {
                textBox.Text = StringTable.Get(739789154);
            }
        }

        private void HandlePreviewKeyDown(TextBox textBox, KeyEventArgs e, TextBox next, TextBox previous)
        {
            // Space behaves like a dot separator; it is handled in the preview stage so the
            // TextBox never receives it.
            if (e.Key == Key.Space)
            {
                if (next != null)
                {
                    next.Focus();
                    next.SelectionLength = 0;
                    next.SelectionStart = 0;
                }

                e.Handled = true;
            }
            else if (e.Key == Key.Back && textBox.Text.Length == 0 && previous != null)
            {
                previous.Focus();
                e.Handled = true;
            }
        }

        private void HandleKeyDown(TextBox textBox, KeyEventArgs e, TextBox next, TextBox previous)
        {
            bool flag = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            if (e.Key == Key.Tab)
            {
                // Tab and Shift+Tab are handled here only between octets; at either end the key
                // falls through so normal focus navigation leaves the control.
                if (flag && previous != null)
                {
                    previous.Focus();
                    previous.SelectionLength = 0;
                    previous.SelectionStart = previous.Text.Length;
                    e.Handled = true;
                }
                else if (!flag && next != null)
                {
                    next.Focus();
                    next.CaretIndex = next.Text.Length;
                    e.Handled = true;
                }
            }
            else if (KeyCharConverter.ToChar(e.Key) == '.')
            {
                if (next != null)
                {
                    next.Focus();
                    if (next.Text.Length > 0)
                    {
                        next.SelectAll();
                    }
                }

                e.Handled = true;
            }
            else if (!IsAllowedChar(KeyCharConverter.ToChar(e.Key)))
            {
                e.Handled = true;
            }
            else
            {
                // When text is selected, the key is left to the TextBox so it replaces the
                // selection instead of appending.
                if (textBox.SelectedText.Length != 0)
                {
                    return;
                }

                // With MaxLength 3, typing the third digit is applied here by hand so the box
                // fills and focus can move on in the same key press.
                if (textBox.Text.Length == textBox.MaxLength - 1)
                {
                    char c = KeyCharConverter.ToChar(e.Key);
                    textBox.Text += c;
                    textBox.CaretIndex = textBox.Text.Length;
                    e.Handled = true;
                }

                // Focus jumps to the next box only once this one is full; the fourth box has no
                // next and keeps focus.
                if (textBox.Text.Length != textBox.MaxLength)
                {
                    return;
                }

                if (next != null)
                {
                    next.Focus();
                    if (next.Text.Length > 0)
                    {
                        next.SelectAll();
                    }

                    e.Handled = true;
                }
            }
        }

        private bool IsAllowedChar(char value)
        {
            return new Regex(StringTable.Get(739789160)).IsMatch(value.ToString() ?? string.Empty);
        }

        private void Octet_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                ClampOctet(sender as TextBox);
            }
        }

        private void Octet_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            TextBox textBox2 = GetNext(textBox);
            TextBox textBox3 = GetPrevious(textBox);
            HandleKeyDown(textBox, e, textBox2, textBox3);
        }

        private void Octet_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            TextBox textBox2 = GetNext(textBox);
            TextBox textBox3 = GetPrevious(textBox);
            HandlePreviewKeyDown(textBox, e, textBox2, textBox3);
        }

        private void Octet_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox textBox = sender as TextBox;
                // A start one past the end puts the caret at the end of the existing text instead
                // of selecting it.
                textBox.SelectionStart = textBox.Text.Length + 1;
            }
        }

        private TextBox GetPrevious(TextBox textBox)
        {
            if (textBox == secondOctet)
            {
                return firstOctet;
            }

            if (textBox == thirdOctet)
            {
                return secondOctet;
            }

            if (textBox == fourthOctet)
            {
                return thirdOctet;
            }

            return null;
        }

        private TextBox GetNext(TextBox textBox)
        {
            if (textBox == firstOctet)
            {
                return secondOctet;
            }

            if (textBox == secondOctet)
            {
                return thirdOctet;
            }

            if (textBox == thirdOctet)
            {
                return fourthOctet;
            }

            return null;
        }

        private void Octet_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit raises change notifications for the derived values, because none of them
            // has its own setter for the text boxes.
            RaisePropertyChanged(StringTable.Get(739781615));
            RaisePropertyChanged(StringTable.Get(739789083));
            RaisePropertyChanged(StringTable.Get(739789107));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
