using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Interactivity;

namespace App
{
    internal sealed class CommandTriggerAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(StringResources.Get(-2001880184), typeof(object), typeof
            (CommandTriggerAction), new PropertyMetadata(null,
                (d, e) =>
                {
                    var callMethodAction = d as CommandTriggerAction;

                    if (callMethodAction == null)
                        return;

                    if (callMethodAction.AssociatedObject == null)
                        return;

                    callMethodAction.UpdateCanExecute();
                }));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(StringResources.Get(-2001880159), typeof(ICommand), typeof
            (CommandTriggerAction), new PropertyMetadata(null, (d, e) => UpdateCommand(d as CommandTriggerAction,
                e)));
        public static readonly DependencyProperty MustToggleIsEnabledProperty =
            DependencyProperty.Register(StringResources.Get(-2001880141), typeof(bool), typeof(CommandTriggerAction), new PropertyMetadata(false,
                (d, e) =>
                {
                    var callMethodAction = d as CommandTriggerAction;

                    if (callMethodAction == null)
                        return;

                    if (callMethodAction.AssociatedObject == null)
                        return;

                    callMethodAction.UpdateCanExecute();
                }));

        bool _best;
        object _targetObject;
        bool? _overridenMustToggleIsEnabled;

        public bool GetMustToggle()
        {
            return _best;
        }

        public void SetMustToggle(bool value)
        {
            _best = value;
        }

        public void InvokeCommand()
        {
            Invoke(null);
        }

        protected override void Invoke(object parameter)
        {
            if (IsTargetDisabled())
                return;

            ICommand command = GetCommand();
            object commandParameter = ResolveCommandParameter();

            if (commandParameter == null)
            {
                if (GetMustToggle())
                    commandParameter = parameter;
            }

            if (command != null && command.CanExecute(commandParameter))
                command.Execute(commandParameter);
        }

        private static void UpdateCommand(CommandTriggerAction callMethodAction, DependencyPropertyChangedEventArgs args)
        {
            if (callMethodAction == null)
                return;

            if (args.OldValue != null)
            {
                ((ICommand)args.OldValue).CanExecuteChanged -= new EventHandler(callMethodAction.OnCanExecuteChanged);
            }

            var command = (ICommand)args.NewValue;

            if (command != null)
            {
                command.CanExecuteChanged += new EventHandler(callMethodAction.OnCanExecuteChanged);
            }

            callMethodAction.UpdateCanExecute();
        }

        private bool IsTargetDisabled()
        {
            FrameworkElement element = GetTarget();
            return element != null && !element.IsEnabled;
        }

        private void UpdateCanExecute()
        {
            FrameworkElement element = GetTarget();

            if (element == null)
                return;

            ICommand command = GetCommand();

            if (ShouldToggleEnabled())
            {
                if (command != null)
                    element.IsEnabled = command.CanExecute(ResolveCommandParameter());
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public object ResolveCommandParameter()
        {
            return _targetObject ?? CommandParameter;
        }

        public void SetOverrideParameter(object targetObject)
        {
            _targetObject = targetObject;
            UpdateCanExecute();
        }

        public bool MustToggleIsEnabled
        {
            get { return (bool)GetValue(MustToggleIsEnabledProperty); }
            set { SetValue(MustToggleIsEnabledProperty, value); }
        }

        public bool ShouldToggleEnabled()
        {
            if (_overridenMustToggleIsEnabled.HasValue)
                return _overridenMustToggleIsEnabled.Value;

            return MustToggleIsEnabled;
        }

        public void SetToggleOverride(bool value)
        {
            _overridenMustToggleIsEnabled = value;
            UpdateCanExecute();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            UpdateCanExecute();
        }

        FrameworkElement GetTarget()
        {
            return AssociatedObject;
        }

        ICommand GetCommand()
        {
            return Command;
        }
    }
}
