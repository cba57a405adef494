/*
 * Partial class deriving from cy whose constructor only loads its markup-defined content.
 */
namespace App.Network;

internal sealed partial class SettingsWindow : cy
{
	public SettingsWindow()
	{
		InitializeComponent();
	}
}
