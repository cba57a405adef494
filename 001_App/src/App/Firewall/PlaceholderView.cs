/*
 * Builds a WPF user control whose content comes entirely from a markup resource loaded in the
 * constructor, and no field of the class ever receives an element from it.
 */
namespace App.Firewall
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    internal sealed class PlaceholderView : UserControl, IComponentConnector
    {
        public PlaceholderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Uri resourceLocator = new Uri(Resources2.ehy(884146161), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            contentLoaded = true;
        }

        /// <summary>
        /// Guards InitializeComponent so the markup is loaded at most once per instance, and
        /// Connect also sets it for any connection id.
        /// </summary>
        private bool contentLoaded;
    }

}
