namespace App.Devices {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    sealed class DeviceEditPage : UserControl, FirstFloor.ModernUI.Windows.IContent, IComponentConnector {

        internal System.Windows.Controls.TextBox InputBox;
        private bool contentLoaded;

        public DeviceEditPage() {
            this.InitializeComponent();
        }

        public static readonly DependencyProperty DeviceProperty = DependencyProperty.Register(ResourceStrings.hzb(1128685426), typeof(DeviceModel), typeof(DeviceEditPage));

        public DeviceModel Device {
            get {
                return (DeviceModel)GetValue(DeviceProperty);
            } set {
                this.SetValue(DeviceProperty, value);
                DataContext = value;
            }
        }

        public void OnFragmentNavigation(FirstFloor.ModernUI.Windows.Navigation.FragmentNavigationEventArgs e) {
        }


        public void OnNavigatedFrom(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e) {
			Device.EnableMemoryPolling = false;
        }

        public void OnNavigatedTo(FirstFloor.ModernUI.Windows.Navigation.NavigationEventArgs e) {
			Device.EnableMemoryPolling = true;
        }

        public void OnNavigatingFrom(FirstFloor.ModernUI.Windows.Navigation.NavigatingCancelEventArgs e) {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(ResourceStrings.hzb(1128662534), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);

        }

        /// <summary>
        /// Connects XAML items to their code-behind counterparts.
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
            ((System.Windows.Controls.TextBox)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(
                    (object sender, KeyEventArgs e) => {
                        if (e.Key == Key.Return) {
                            (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            InputBox.Focus();
                        }
                    });
            break;
            case 2:
            this.InputBox = ((System.Windows.Controls.TextBox)(target));
            break;
            default:
            this.contentLoaded = true;
            break;
            }
        }
    }
}
