using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App {
	internal sealed partial class IpAddressBox : UserControl, INotifyPropertyChanged {
		/// <summary>
		/// Holds the four octet boxes in address order; the address getter and setter index into it
		/// by position.
		/// </summary>
		private List<TextBox> octets;
		public event PropertyChangedEventHandler PropertyChanged;

		public IpAddressBox() {
			InitializeComponent();

			octets = new List<TextBox>() {Octet1, Octet2, Octet3, Octet4};
			DataObject.AddPastingHandler(this, OnPaste);
		}

		private void OnPaste(object sender, DataObjectPastingEventArgs e) {
			string text;

			// Only plain text is taken; any other paste is ignored but is not cancelled, so it
			// reaches the focused box unchanged.
			if (!e.SourceDataObject.GetDataPresent(DataFormats.Text, true)) {
				return;
			}

			string pasted = e.SourceDataObject.GetData(DataFormats.Text) as string;
			text = pasted;

			if (Regex.Match(text, StringResources.inz(-2001877664)).Success) {

				// The pattern check runs first, but the split count is still tested because only
				// exactly four parts can fill the four boxes.
				string[] parts = text.Split('.');

				if (parts.Length == 4) {
					Octet1.Text = parts[0];
					Octet2.Text = parts[1];
					Octet3.Text = parts[2];
					Octet4.Text = parts[3];
				}
			}

			// Always cancels a text paste, so a string that fails the checks changes nothing
			// rather than landing in one box.
			e.CancelCommand();
		}

		public uint? IPAddressAsUInt32 {
			get {
				if (!IsValid) {
					return null;
				}
				else {
					string address = string.Empty;

					foreach (TextBox box in octets) {
						// Puts a separator before every box except the first, so four octets give
						// three separators.
						address += (box == octets[0] ? string.Empty : StringResources.inz(-2001926151)) + box.Text;
					}

					return ByteArrayComparer.frb(address);
				}
			}
			set {
				// A null value splits into one empty part, which fails the count check and leaves
				// the boxes as they are.
				string[] parts = value == null ? string.Empty.Split('.') : ByteArrayComparer.frf((uint)value.Value).Split('.');

				if (parts.Length == 4) {
					for (int index = 0; index < 4; index++) {
						octets[index].Text = parts[index];
					}
				}
			}
		}

		public byte[] IPAddressAsByteArray {
			get {
				uint? address = IPAddressAsUInt32;

				if (address == null) {
					return null;
				}
				else {
					// The byte order follows the machine's order for the uint, not the order the
					// octets are typed.
					return BitConverter.GetBytes((uint)address);
				}
			}
		}

		public bool IsValid {
			get {
				foreach (TextBox box in octets) {
					uint value;
					if (!TryGetOctetValue(box, out value)) {
						return false;
					}

					// The value < 0 test can never be true for a uint; only the upper bound of 255
					// limits an octet.
					if (value < 0 || value > 255) {
						return false;
					}
				}

				return true;
			}
		}

		private bool TryGetOctetValue(TextBox box, out uint value) {
			value = 0;

			// Text that is empty or not a number gives false, so one empty box makes the whole
			// address invalid.
			return uint.TryParse(box.Text, out value);
		}

		private void CorrectOctet(TextBox box) {
			uint value = 0;

			if (!TryGetOctetValue(box, out value)) {
				box.Text = StringResources.inz(-2001926551);
			} else if (value < 0) {
				box.Text = StringResources.inz(-2001926551);
			} else if (value > 255) {
				box.Text = StringResources.inz(-2001877878);
			}
		}

		/// <summary>
		/// Runs on preview so that Space and Backspace are handled before the box edits its text.
		/// </summary>
		private void HandlePreviewKey(TextBox box, KeyEventArgs e, TextBox next, TextBox previous) {
			if (e.Key == Key.Space) {
				if (next != null) {
					next.Focus();
					next.SelectionLength = 0;
					next.SelectionStart = 0;
				}

				e.Handled = true;
			} else if (e.Key == Key.Back && box.Text.Length == 0) {
				if (previous != null) {
					previous.Focus();
					e.Handled = true;
				}
			}
		}

		private void HandleKey(TextBox box, KeyEventArgs e, TextBox next, TextBox previous) {
			bool shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

			if (e.Key == Key.Tab) {
				if (shiftDown && previous != null) {
					previous.Focus();
					previous.SelectionLength = 0;
					previous.SelectionStart = previous.Text.Length;
					e.Handled = true;
				} else if (!shiftDown && next != null) {
					next.Focus();
					next.CaretIndex = next.Text.Length;
					e.Handled = true;
				}
			} else if (KeyCharConverter.cbr(e.Key) == '.') {
				if (next != null) {
					next.Focus();

					if (next.Text.Length > 0) {
						next.SelectAll();
					}
				}
				e.Handled = true;
			} else if (!IsAllowedChar(KeyCharConverter.cbr(e.Key))) {
				e.Handled = true;
			} else {
				if (box.SelectedText.Length == 0) {
					// The last allowed digit is appended here, so the jump to the next box below
					// happens on the same key press.
					if (box.Text.Length == box.MaxLength - 1) {
						box.Text += KeyCharConverter.cbr(e.Key).ToString();
						box.CaretIndex = box.Text.Length;
						e.Handled = true;
					}

					if (box.Text.Length == box.MaxLength) {
						if (next != null) {
							next.Focus();

							if (next.Text.Length > 0) {
								next.SelectAll();
							}

							e.Handled = true;
						}
					}
				}
			}
		}

		private bool IsAllowedChar(char character) {
			string text = character.ToString() ?? string.Empty;

			return new Regex(StringResources.inz(-2001877872)).IsMatch(text);
		}

		private void OnOctetLostFocus(object sender, RoutedEventArgs e) {
			if (sender is TextBox) {
				CorrectOctet(sender as TextBox);
			}
		}

		private void OnOctetKeyDown(object sender, KeyEventArgs e) {
			TextBox box = sender as TextBox;
			TextBox next = GetNextOctet(box);
			TextBox previous = GetPreviousOctet(box);

			HandleKey(box, e, next, previous);
		}

		private void OnOctetPreviewKeyDown(object sender, KeyEventArgs e) {
			TextBox box = sender as TextBox;
			TextBox next = GetNextOctet(box);
			TextBox previous = GetPreviousOctet(box);

			HandlePreviewKey(box, e, next, previous);
		}

		private void OnOctetGotFocus(object sender, RoutedEventArgs e) {
			if (sender is TextBox) {
				TextBox box = sender as TextBox;

				// Puts the caret after the text so typing on focus continues the octet rather than
				// replacing it.
				box.SelectionStart = box.Text.Length + 1;
			}
		}

		private TextBox GetPreviousOctet(TextBox box) {
			if (box == Octet2) {
				return Octet1;
			} else if (box == Octet3) {
				return Octet2;
			} else if (box == Octet4) {
				return Octet3;
			}

			return null;
		}

		private TextBox GetNextOctet(TextBox box) {
			if (box == Octet1) {
				return Octet2;
			} else if (box == Octet2) {
				return Octet3;
			} else if (box == Octet3) {
				return Octet4;
			}

			return null;
		}

		private void OnOctetTextChanged(object sender, TextChangedEventArgs e) {
			// Text changes in any octet may change all three derived values, so each is raised.
			OnPropertyChanged(StringResources.inz(-2001884979));
			OnPropertyChanged(StringResources.inz(-2001877855));
			OnPropertyChanged(StringResources.inz(-2001877831));
		}

		private void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
