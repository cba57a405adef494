/*
 * A blank user control whose constructor only loads its XAML-defined content.
 */
namespace App.Views {

	using System.Windows.Controls;

	internal sealed partial class EmptyPage :UserControl {
		public EmptyPage () {
			this.InitializeComponent();
		}
	}
}
