namespace App.Views {
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Collections.Generic;

    /// <summary>
    /// Interaction logic for MacAddressBox.xaml
    /// </summary>
    internal sealed partial class MacAddressBox : global::System.Windows.Controls.UserControl, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Holds the six octet boxes in display order; MACAddress reads and writes them in this
        /// order, two hex characters per box.
        /// </summary>
        private global::System.Collections.Generic.List<global::System.Windows.Controls.TextBox> octetBoxes;

        public MacAddressBox() {
            this.InitializeComponent();
            this.octetBoxes = new global::System.Collections.Generic.List<global::System.Windows.Controls.TextBox> { this.Octet1Box, this.Octet2Box, this.Octet3Box, this.Octet4Box, this.Octet5Box, this.Octet6Box };
            // Registered on the whole control, so a paste into any octet box reaches OnPaste.
            global::System.Windows.DataObject.AddPastingHandler(this, new global::System.Windows.DataObjectPastingEventHandler(this.OnPaste));
        }

        /// <summary>
        /// Any paste that carries text is cancelled, so octets can only be typed or set through
        /// MACAddress.
        /// </summary>
        private void OnPaste(object sender, global::System.Windows.DataObjectPastingEventArgs e) {
            if (!e.SourceDataObject.GetDataPresent(global::System.Windows.DataFormats.Text, true)) {
                return;
            }
            e.CancelCommand();
        }

        /// <summary>
        /// Getter joins the six box texts before handing them to FeatureFlags.dvd, and returns null
        /// when any box fails IsValid.
        /// </summary>
        public byte[] MACAddress {
            get {
                if (!this.IsValid) {
                    return null;
                }
                string text = string.Empty;
                foreach (global::System.Windows.Controls.TextBox textBox in this.octetBoxes) {
                    text += textBox.Text;
                }
                return FeatureFlags.dvd(text);
            }
            set {
                // Null or fewer than six bytes clears every box instead of throwing; bytes past
                // the sixth are passed on to FeatureFlags.dvc.
                if (value == null || value.Length < 6) {
                    foreach (global::System.Windows.Controls.TextBox textBox in this.octetBoxes) {
                        textBox.Text = string.Empty;
                    }
                    return;
                }
                string text = FeatureFlags.dvc(value);
                int num = 0;
                foreach (global::System.Windows.Controls.TextBox textBox2 in this.octetBoxes) {
                    // Each box takes the next two characters of the converted text, so that text
                    // must hold at least twelve characters or Substring throws.
                    textBox2.Text = text.Substring(num, 2);
                    num += 2;
                }
            }
        }

        public bool IsValid {
            get {
                foreach (global::System.Windows.Controls.TextBox textBox in this.octetBoxes) {
                    uint num;
                    // An empty or non-hex box fails to parse and makes the whole address invalid.
                    // The upper bound rejects values such as "100" (256).
                    if (!this.TryParseOctet(textBox, out num) || num < 0U || num > 255U) {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Returns false instead of throwing for empty, non-hex or overflowing text; value stays 0
        /// on failure.
        /// </summary>
        private bool TryParseOctet(global::System.Windows.Controls.TextBox textBox, out uint value) {
            bool flag = false;
            value = 0U;
            try {
                value = uint.Parse(textBox.Text, global::System.Globalization.NumberStyles.HexNumber);
                flag = true;
            } catch {
            }
            return flag;
        }

        private void NormalizeOctet(global::System.Windows.Controls.TextBox textBox) {
            int num = 0;
            bool flag = true;
            // Left-pads short text to two characters, e.g. "A" becomes two characters, before
            // parsing.
            for (int length = textBox.Text.Length; length < 2; length++) {
                textBox.Text = StringTable.blv(739809767) + textBox.Text;
            }
            try {
                num = int.Parse(textBox.Text, global::System.Globalization.NumberStyles.HexNumber);
            } catch {
                flag = false;
            }
            // Unparseable text is cleared rather than kept, so IsValid reports the box as invalid.
            if (!flag) {
                textBox.Text = string.Empty;
                return;
            }
            if (num < 0) {
                textBox.Text = StringTable.blv(739809767);
                return;
            }
            // Values above 255 are replaced with a fixed string rather than truncated.
            if (num > 255) {
                textBox.Text = StringTable.blv(739789731);
            }
        }

        /// <summary>
        /// Runs before the TextBox handles the key, so Space is blocked before it can be inserted.
        /// Backspace in an empty box moves to the previous box instead of doing nothing.
        /// </summary>
        private void HandlePreviewKeyDown(global::System.Windows.Controls.TextBox textBox, global::System.Windows.Input.KeyEventArgs e, global::System.Windows.Controls.TextBox next, global::System.Windows.Controls.TextBox previous) {
            if (e.Key == global::System.Windows.Input.Key.Space) {
                e.Handled = true;
                return;
            }
            if (e.Key == global::System.Windows.Input.Key.Back && textBox.Text.Length == 0 && previous != null) {
                previous.Focus();
                e.Handled = true;
            }
        }

        private void HandleKeyDown(global::System.Windows.Controls.TextBox textBox, global::System.Windows.Input.KeyEventArgs e, global::System.Windows.Controls.TextBox next, global::System.Windows.Controls.TextBox previous) {
            // Shift state decides the Tab direction; Tab leaves the control when there is no
            // neighbour that way.
            bool flag = global::System.Windows.Input.Keyboard.IsKeyDown(global::System.Windows.Input.Key.LeftShift) || global::System.Windows.Input.Keyboard.IsKeyDown(global::System.Windows.Input.Key.RightShift);
            if (e.Key == global::System.Windows.Input.Key.Tab) {
                if (flag && previous != null) {
                    previous.Focus();
                    previous.SelectionLength = 0;
                    previous.SelectionStart = previous.Text.Length;
                    e.Handled = true;
                    return;
                }
                // Entering the next box puts the caret at its start; Shift+Tab back puts it at the
                // end.
                if (!flag && next != null) {
                    next.Focus();
                    next.SelectionLength = 0;
                    next.SelectionStart = 0;
                    e.Handled = true;
                }
                return;
            } else {
                // Only 0-9, A-F and numpad digits pass; every other key, including Delete and
                // arrows, is swallowed here.
                if ((e.Key < global::System.Windows.Input.Key.D0 || e.Key > global::System.Windows.Input.Key.D9) && (e.Key < global::System.Windows.Input.Key.A || e.Key > global::System.Windows.Input.Key.F) && (e.Key < global::System.Windows.Input.Key.NumPad0 || e.Key > global::System.Windows.Input.Key.NumPad9)) {
                    e.Handled = true;
                    return;
                }
                // With two characters already present, the key moves focus to the next box, where
                // it is handled. In the last box it is dropped, capping the text at two
                // characters.
                if (textBox.Text.Length >= 2) {
                    if (next != null) {
                        next.Focus();
                        return;
                    }
                    e.Handled = true;
                }
                return;
            }
        }

        /// <summary>
        /// Normalizing on focus loss pads and range-checks whatever the user left behind.
        /// </summary>
        private void Octet_LostFocus(object sender, global::System.Windows.RoutedEventArgs e) {
            if (sender is global::System.Windows.Controls.TextBox) {
                this.NormalizeOctet(sender as global::System.Windows.Controls.TextBox);
            }
        }

        private void Octet1Box_KeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandleKeyDown(this.Octet1Box, e, this.Octet2Box, null);
        }

        private void Octet1Box_PreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandlePreviewKeyDown(this.Octet1Box, e, this.Octet2Box, null);
        }

        private void Octet2Box_KeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandleKeyDown(this.Octet2Box, e, this.Octet3Box, this.Octet1Box);
        }

        private void Octet2Box_PreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandlePreviewKeyDown(this.Octet2Box, e, this.Octet3Box, this.Octet1Box);
        }

        private void Octet3Box_KeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandleKeyDown(this.Octet3Box, e, this.Octet4Box, this.Octet2Box);
        }

        private void Octet3Box_PreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandlePreviewKeyDown(this.Octet3Box, e, this.Octet4Box, this.Octet2Box);
        }

        private void Octet4Box_KeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandleKeyDown(this.Octet4Box, e, this.Octet5Box, this.Octet3Box);
        }

        private void Octet4Box_PreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandlePreviewKeyDown(this.Octet4Box, e, this.Octet5Box, this.Octet3Box);
        }

        private void Octet5Box_KeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandleKeyDown(this.Octet5Box, e, this.Octet6Box, this.Octet4Box);
        }

        private void Octet5Box_PreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandlePreviewKeyDown(this.Octet5Box, e, this.Octet6Box, this.Octet4Box);
        }

        private void Octet6Box_KeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandleKeyDown(this.Octet6Box, e, null, this.Octet5Box);
        }

        private void Octet6Box_PreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e) {
            this.HandlePreviewKeyDown(this.Octet6Box, e, null, this.Octet5Box);
        }

        private void Octet_GotFocus(object sender, global::System.Windows.RoutedEventArgs e) {
            if (sender is global::System.Windows.Controls.TextBox) {
                ((global::System.Windows.Controls.TextBox)sender).SelectionStart = ((global::System.Windows.Controls.TextBox)sender).Text.Length + 1;
            }
        }

        /// <summary>
        /// Any octet edit can change several derived properties, so all three notifications are
        /// raised together.
        /// </summary>
        private void Octet_TextChanged(object sender, global::System.Windows.Controls.TextChangedEventArgs e) {
            this.OnPropertyChanged(StringTable.blv(739781615));
            this.OnPropertyChanged(StringTable.blv(739789736));
            this.OnPropertyChanged(StringTable.blv(739789633));
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string caption) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(caption));
            }
        }
    }
}
