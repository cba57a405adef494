/*
 * Builds a dialog with OK and Cancel buttons in which OK is enabled only while the embedded editor
 * reports a non-empty name, through a binding to the editor's IsNameEmpty value negated by a
 * private converter. Tab order runs input box, OK, Cancel, and keyboard focus starts in the input
 * box.
 */
namespace App.Views {

	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using FirstFloor.ModernUI.Windows.Controls;

	internal sealed partial class PortMappingDialog :ModernDialog {
		public PortMappingDialog () {
			List<Button> buttonList=new List<Button>();
			buttonList.Add(this.OkButton);
			buttonList.Add(this.CancelButton);
			// OK starts disabled; the binding set below then drives its state.
			this.OkButton.IsEnabled=false;
			this.Buttons=buttonList;
			this.InitializeComponent();
			Binding binding=new Binding("IsNameEmpty");
			binding.Source=this.Editor;
			binding.Converter=new InverseBoolConverter();
			// OkButton enablement tracks the inverse of the editor's IsNameEmpty value.
			this.OkButton.SetBinding(Button.IsEnabledProperty, binding);
			this.Editor.InputBox.TabIndex=1;
			this.OkButton.TabIndex=2;
			this.CancelButton.TabIndex=3;
			this.Editor.InputBox.Focus();
		}

		private sealed class InverseBoolConverter :IValueConverter {
			public object Convert (object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
				// Any non-bool input, such as an unset source, yields false and so keeps OK
				// disabled.
				return value is bool ? !(bool)value : false;
			}

			public object ConvertBack (object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
				return value is bool ? !(bool)value : false;
			}
		}

	}
}
