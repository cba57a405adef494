using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace App.Views
{
	/// <summary>
	/// Runs Command when the trigger fires and can keep the element's IsEnabled in step with
	/// CanExecute.
	/// </summary>
	internal sealed class CommandTrigger : TriggerAction<FrameworkElement>
	{
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
			("CommandParameter"), typeof(object),
			typeof(CommandTrigger),
			new PropertyMetadata(null, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				CommandTrigger trigger = d as CommandTrigger;
				if (trigger == null)
				{
					return;
				}
				// Before attachment there is no element to update; OnAttached does the first
				// update.
				if (trigger.AssociatedObject == null)
				{
					return;
				}
				trigger.UpdateEnabledState();
			}));

		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(("Command"),
			typeof(ICommand), typeof(CommandTrigger),
			new PropertyMetadata(null, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				CommandTrigger.OnCommandChanged(d as CommandTrigger, e);
			}));

		public static readonly DependencyProperty MustToggleIsEnabledProperty =
			DependencyProperty.Register(("MustToggleIsEnabledProperty"), typeof(bool),
				typeof(CommandTrigger),
				new PropertyMetadata(false, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
					CommandTrigger trigger = d as CommandTrigger;
					if (trigger == null)
					{
						return;
					}
					if (trigger.AssociatedObject == null)
					{
						return;
					}
					trigger.UpdateEnabledState();
				}));

		public bool GetUseSenderAsParameter()
		{
			return this.useSenderAsParameter;
		}

		public void SetUseSenderAsParameter(bool value)
		{
			this.useSenderAsParameter = value;
		}

		public void ExecuteTrigger()
		{
			this.Invoke(null);
		}

		protected override void Invoke(object parameter)
		{
			// A disabled element never runs the command, whatever CanExecute returns.
			if (this.IsAssociatedElementDisabled())
			{
				return;
			}
			ICommand command = this.GetCommand();
			object commandParameter = this.ResolveParameter();
			// The incoming parameter is used only when neither an explicit nor a bound parameter
			// is set. ExecuteTrigger passes null, so this fallback then yields null.
			if (commandParameter == null)
			{
				if (this.GetUseSenderAsParameter())
				{
					commandParameter = parameter;
				}
			}
			if (command != null && command.CanExecute(commandParameter))
			{
				command.Execute(commandParameter);
			}
		}

		private static void OnCommandChanged(CommandTrigger trigger,
			DependencyPropertyChangedEventArgs e)
		{
			if (trigger == null)
			{
				return;
			}
			// Unsubscribes from the replaced command so it no longer drives this element's enabled
			// state.
			if (e.OldValue != null)
			{
				((ICommand)e.OldValue).CanExecuteChanged -= trigger.OnCanExecuteChanged;
			}
			ICommand command = (ICommand)e.NewValue;
			if (command != null)
			{
				command.CanExecuteChanged += trigger.OnCanExecuteChanged;
			}
			trigger.UpdateEnabledState();
		}

		private bool IsAssociatedElementDisabled()
		{
			FrameworkElement associatedElement = this.GetAssociatedElement();
			return associatedElement != null && associatedElement.IsEnabled == false;
		}

		private void UpdateEnabledState()
		{
			FrameworkElement associatedElement = this.GetAssociatedElement();
			if (associatedElement == null)
				return;
			ICommand command = this.GetCommand();
			// With toggling off, or with no command, IsEnabled is left unchanged.
			if (this.ShouldToggleIsEnabled())
			{
				if (command != null)
					associatedElement.IsEnabled = command.CanExecute(this.ResolveParameter());
			}

		}

		private void OnCanExecuteChanged(object sender, EventArgs e)
		{
			this.UpdateEnabledState();
		}

		public ICommand Command
		{
			get
			{
				return (ICommand)base.GetValue(CommandProperty);
			}
			set
			{
				base.SetValue(CommandProperty, value);
			}
		}

		public object CommandParameter
		{
			get
			{
				return base.GetValue(CommandParameterProperty);
			}
			set
			{
				base.SetValue(CommandParameterProperty, value);
			}
		}

		public object ResolveParameter()
		{
			CommandTrigger trigger = this;
			// The explicit parameter takes precedence over CommandParameter; if both are null, the
			// result is null.
			object obj = trigger.explicitParameter;
			if (obj == null)
			{
				obj = ((trigger.CommandParameter != null) ? trigger.CommandParameter : null);
			}
			return obj;
		}

		public void SetExplicitParameter(object parameter)
		{
			this.explicitParameter = parameter;
			// Re-checks CanExecute right away with the new parameter.
			this.UpdateEnabledState();
		}

		public bool MustToggleIsEnabled
		{
			get
			{
				return (bool)base.GetValue(CommandTrigger.MustToggleIsEnabledProperty);
			}
			set
			{
				base.SetValue(CommandTrigger.MustToggleIsEnabledProperty, value);
			}
		}

		public bool ShouldToggleIsEnabled()
		{
			CommandTrigger trigger = this;
			// Once set, the override always wins over MustToggleIsEnabled; it cannot be reset to
			// null.
			if (!trigger.toggleOverride.HasValue)
			{
				return trigger.MustToggleIsEnabled;
			}
			return trigger.toggleOverride.Value;
		}

		public void SetToggleOverride(bool value)
		{
			this.toggleOverride = new bool?(value);
			this.UpdateEnabledState();
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			this.UpdateEnabledState();
		}

		private FrameworkElement GetAssociatedElement()
		{
			return base.AssociatedObject;
		}

		private ICommand GetCommand()
		{
			return this.Command;
		}

		private bool useSenderAsParameter;

		private object explicitParameter;

		private bool? toggleOverride;
	}
}
