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
internal sealed class ResourceView : UserControl, IComponentConnector
{   
	public ResourceView()
	{
		this.InitializeComponent();
	}

	[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (this.contentLoaded)
		{
			return;
		}
		this.contentLoaded = true;
		Uri resourceLocator = new Uri(ResourceStrings.Get(739827197), UriKind.Relative);
		Application.LoadComponent(this, resourceLocator);
	}

	[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		// Any connection id marks the content as loaded, since this markup wires no named elements
		// or events.
		this.contentLoaded = true;
	}

	private bool contentLoaded;
}
