/*
 * Edits a MAC address as six hex text boxes, one per octet. MACAddress joins the six texts and
 * converts them with FeatureFlags.MacFromHex, and its setter splits the FeatureFlags.MacToHex
 * string into two-character pieces. The key handlers move focus between neighbouring boxes and
 * block keys that are not hex digits, lost focus pads or clamps an octet, and any text change
 * raises PropertyChanged so bindings re-read the computed properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    internal sealed partial class MacAddressBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The order runs Octet1 to Octet6, and both the getter and setter of MACAddress depend on
        /// it.
        /// </summary>
        private List<TextBox> octets;

        public MacAddressBox()
        {
            this.InitializeComponent();
            this.octets = new List<TextBox>() { this.Octet1, this.Octet2, this.Octet3, this.Octet4, this.Octet5, this.Octet6 };
            // The paste handler is attached to the whole control, so a paste into any octet box
            // reaches it.
            DataObject.AddPastingHandler(this, DataPastingEvent);
        }

        public byte[] MACAddress
        {
            get
            {
                // The getter returns null unless all six octets parse as hex values from 0 to ff.
                if (!this.IsValid)
                    return null;
                var macString = string.Empty;
                foreach (var control in this.octets)
                {
                    macString += control.Text;
                }
                return FeatureFlags.MacFromHex(macString);
            }
            set
            {
                // Null or fewer than six bytes clears every box instead of throwing.
                if (value == null || value.Length < 6)
                {
                    foreach (var control in this.octets)
                    {
                        control.Text = string.Empty;
                    }
                    return;
                }
                var macString = FeatureFlags.MacToHex(value);
                var position = 0;
                foreach (var control in this.octets)
                {
                    // Pairs are taken at offsets 0, 2, 4, 6, 8 and 10, so the first two hex
                    // characters go to Octet1.
                    control.Text = macString.Substring(position, 2);
                    position += 2;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                foreach (var control in this.octets)
                {
                    uint result = 0;
                    // An empty or non-hex box fails the parse and makes the whole address invalid.
                    if (!this._tryGetUint(control, out result))
                        return false;
                    // For example, "1ff" parses to 511, which is above 0xff, so the address is
                    // invalid.
                    if (result < 0 || result > 0xff)
                        return false;
                }
                return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void DataPastingEvent(object sender, DataObjectPastingEventArgs e)
        {
            // Any paste that carries text is cancelled, so octets change only through typed keys.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.Text, true))
                return;
            var text = e.SourceDataObject.GetData(DataFormats.Text);
            e.CancelCommand();
        }

        private bool _tryGetUint(TextBox textBox, out uint result)
        {
            result = 0;
            bool success = false;
            try
            {
                // Any exception, such as empty text, non-hex characters or overflow, leaves result
                // at 0 and returns false.
                result = uint.Parse(textBox.Text, NumberStyles.HexNumber);
                success = true;
            }
            catch { }
            return success;
        }

        private void _formatInput(TextBox textBox)
        {
            int number = 0;
            bool success = true;
            // Short input is left-padded to two characters, so "a" becomes "0a" and an empty box
            // becomes "00".
            for (var i = textBox.Text.Length; i < 2; i++)
                textBox.Text = "0" + textBox.Text;
            try
            {
                number = int.Parse(textBox.Text, NumberStyles.HexNumber);
            }
            catch
            {
                success = false;
            }
            if (!success)
            {
                textBox.Text = string.Empty;
                return;
            }
            // With HexNumber, eight-digit text whose top bit is set parses as a negative int.
            if (number < 0)
            {
                textBox.Text = "0";
                return;
            }
            // For example, "1ff" is 511 and is clamped to "ff".
            if (number > 255)
            {
                textBox.Text = "ff";
                return;
            }
        }

        private void HandlePreviewKey(TextBox textBox, KeyEventArgs e, TextBox textBoxNext, TextBox textBoxPrevious)
        {
            // Space is swallowed in the preview stage so it never reaches the box.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Back)
            {
                // Backspace in an empty box moves to the previous box and is marked handled there.
                if (textBox.Text.Length == 0 && textBoxPrevious != null)
                {
                    textBoxPrevious.Focus();
                    e.Handled = true;
                }
            }
        }

        private void HandleKey(TextBox textBox, KeyEventArgs e, TextBox textBoxNext, TextBox textBoxPrevious)
        {
            var shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            if (e.Key == Key.Tab)
            {
                // Shift+Tab puts the caret at the end of the previous box, and Tab puts it at the
                // start of the next one. At either end Tab is left unhandled, so normal focus
                // movement leaves the control.
                if (shift && textBoxPrevious != null)
                {
                    textBoxPrevious.Focus();
                    textBoxPrevious.SelectionLength = 0;
                    textBoxPrevious.SelectionStart = textBoxPrevious.Text.Length;
                    e.Handled = true;
                    return;
                }
                else if (!shift && textBoxNext != null)
                {
                    textBoxNext.Focus();
                    textBoxNext.SelectionLength = 0;
                    textBoxNext.SelectionStart = 0;
                    e.Handled = true;
                    return;
                }
                return;
            }
            // The test relies on Key.A to Key.F being consecutive values in the enum.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 ||
               e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 ||
               e.Key >= Key.A && e.Key <= Key.F)
            {
                // When a box is already full, a hex key moves focus to the next box, while in the
                // last box the key is marked handled.
                if (textBox.Text.Length >= 2)
                {
                    if (textBoxNext != null)
                    {
                        textBoxNext.Focus();
                        return;
                    }
                    e.Handled = true;
                }
                return;
            }
            else
            {
                // Every other key is marked handled.
                e.Handled = true;
                return;
            }
        }

        private void _lostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
                this._formatInput(sender as TextBox);
        }

        /// <summary>
        /// Each octet passes its neighbours; Octet1 has no previous box and Octet6 has no next box,
        /// which stops focus moves at the ends.
        /// </summary>
        private void Octet1_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKey(this.Octet1, e, this.Octet2, null);
        }

        private void Octet1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKey(this.Octet1, e, this.Octet2, null);
        }

        private void Octet2_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKey(this.Octet2, e, this.Octet3, this.Octet1);
        }

        private void Octet2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKey(this.Octet2, e, this.Octet3, this.Octet1);
        }

        private void Octet3_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKey(this.Octet3, e, this.Octet4, this.Octet2);
        }

        private void Octet3_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKey(this.Octet3, e, this.Octet4, this.Octet2);
        }

        private void Octet4_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKey(this.Octet4, e, this.Octet5, this.Octet3);
        }

        private void Octet4_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKey(this.Octet4, e, this.Octet5, this.Octet3);
        }

        private void Octet5_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKey(this.Octet5, e, this.Octet6, this.Octet4);
        }

        private void Octet5_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKey(this.Octet5, e, this.Octet6, this.Octet4);
        }

        private void Octet6_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKey(this.Octet6, e, null, this.Octet5);
        }

        private void Octet6_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.HandlePreviewKey(this.Octet6, e, null, this.Octet5);
        }

        private void _gotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                var textBox = sender as TextBox;
                // The offset lies past the text so the caret sits at the end and typing adds to
                // the existing digits.
                textBox.SelectionStart = textBox.Text.Length + 1;
            }
        }

        private void _textChanged(object sender, TextChangedEventArgs e)
        {
            // Each octet edit notifies bindings of all three names so they re-read the getters,
            // which are computed from the boxes.
            this.OnPropertyChanged("MACAddress");
            this.OnPropertyChanged("IsValid");
            this.OnPropertyChanged("MACAddressString");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // When nothing is subscribed, no event is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
