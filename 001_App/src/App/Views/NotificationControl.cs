using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace App.Views
{
    public sealed class NotificationControl : UserControl, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        private bool isNotificationVisible;
        private string textMessage;
        private bool _contentLoaded;

        public NotificationControl()
        {
            this.DataContext = this;
            InitializeComponent();
        }

        public bool IsNotificationVisible
        {
            get
            {
                return isNotificationVisible;
            }
            set
            {
                if (isNotificationVisible == value)
                {
                    return;
                }

                isNotificationVisible = value;
                RaisePropertyChanged(LocalizationResources.AppResources.IsNotificationVisible);
            }
        }

        public string TextMessage
        {
            get
            {
                return textMessage;
            }
            set
            {
                if (textMessage == value)
                {
                    return;
                }

                textMessage = value;
                RaisePropertyChanged(LocalizationResources.AppResources.NotificationText);
            }
        }

        public void ShowMessage(string Notification)
        {
            TextMessage = Notification;
            IsNotificationVisible = true;

            this.Delay(2000).ContinueWith(t => IsNotificationVisible = false);
        }

        private Task Delay(int DelayTime)
        {
            var timerAssist = new
            {
                TimerComplete = new TaskCompletionSource<object>() /* holds state of Task to be completed in the future. */
            };

            new System.Threading.Timer((obj) => /* after delay time, switches Task to the complete state */
            {
                timerAssist.TimerComplete.SetResult(null);
            }).Change(DelayTime, -1); /* fires once after the delay time. */

            return timerAssist.TimerComplete.Task; /* return state. */
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string PropertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ControlCenter;component/controls/notifications/notificationcontrol.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }
}
