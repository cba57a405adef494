namespace App.Views {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for SplashControl.xaml
    /// </summary>
    internal sealed partial class SplashControl : global::System.Windows.Controls.UserControl {
        /// <summary>
        /// This control has no content or behaviour beyond its XAML initialization.
        /// </summary>
        public SplashControl() {
            this.InitializeComponent();
        }
    }
}
