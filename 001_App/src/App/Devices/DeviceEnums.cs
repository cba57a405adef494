/*
 * Declares two plain enums, one of policy scopes and one of flow control modes.
 */
using System.Windows;
using System.ServiceProcess;
using System.Windows.Interop;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.ComponentModel.Design.Serialization;
using System.Windows.Markup;
using FirstFloor.ModernUI.Windows.Content;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Windows.Navigation;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows;
using Microsoft.Win32;

namespace App.Devices
{
	enum PolicyScope
	{
		/// <summary>
		/// Minus one keeps this value below the counted range.
		/// </summary>
		NoValue = -1,
		All = 0,
		/// <summary>
		/// Numbering continues from All, so FirewallRule is 1 and RoutingRule is 8.
		/// </summary>
		FirewallRule,
		FirewallPolicy,
		Folder,
		Group,
		Machine,
		User,
		Domain,
		RoutingRule
	}

	enum FlowControl
	{
		/// <summary>
		/// As the first member, None is 0, the default value.
		/// </summary>
		None,
		XonXoff,
		Hardware
	}
}
