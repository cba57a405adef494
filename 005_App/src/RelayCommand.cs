using System;
using System.Windows.Input;

internal sealed class RelayCommand : ICommand
{
    private readonly Action<object> executeAction;

    private readonly Predicate<object> canExecutePredicate;

    public RelayCommand(Action<object> execute, Predicate<object> canExecute)
    {
        if (execute == null)
        {
            throw new ArgumentNullException(StringResolver.fgm(1213808382));
        }

        executeAction = execute;
        canExecutePredicate = canExecute;
    }

    [global::System.Diagnostics.DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
        if (canExecutePredicate != null)
        {
            return canExecutePredicate(parameter);
        }

        return true;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public void Execute(object parameter)
    {
        executeAction(parameter);
    }
}
