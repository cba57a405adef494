/*
 * Creates a WPF user control whose visual tree is loaded from a compiled markup resource when the
 * constructor runs, keeping no reference to any element in it.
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

    internal sealed class StatusView : UserControl, IComponentConnector
    {
        public StatusView()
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
            Uri resourceLocator = new Uri(Resources2.ehy(884132389), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            contentLoaded = true;
        }

        /// <summary>
        /// Set on the first InitializeComponent call so that later calls return early, and Connect
        /// sets it too, whatever connection id it is given.
        /// </summary>
        private bool contentLoaded;
    }

}
