namespace App.Views;

using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

/// <summary>
/// Code-behind for a view whose whole content comes from the compiled markup loaded in
/// InitializeComponent.
/// </summary>
internal sealed partial class ResourceView : UserControl
{   
	public ResourceView()
	{
		this.InitializeComponent();
	}
}
