/*
 * Adapts delegates to WPF's ICommand. Execute forwards the parameter to the required action, and
 * CanExecute asks the optional predicate, answering true when none was given.
 */
using System;
using System.Windows.Input;

internal sealed class RelayCommand : ICommand
{
    private readonly Action<object> mExecute;
    private readonly Predicate<object> mCanExecute;

    public RelayCommand(Action<object> execute) : this(execute, null) { }

    public RelayCommand(Action<object> execute, Predicate<object> canExecute)
    {
        if (execute == null)
        {
            // Rejecting null here lets Execute call the delegate without a check.
            throw new ArgumentNullException("execute");
        }
        this.mExecute = execute;
        this.mCanExecute = canExecute;
    }
    [System.Diagnostics.DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
        if (mCanExecute != null)
        {
            return this.mCanExecute(parameter);
        }
        return true;
    }

    /// <summary>
    /// Handlers go to CommandManager.RequerySuggested, so WPF decides when bound controls re-query
    /// CanExecute; this class never raises the event itself.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public void Execute(object parameter)
    {
        this.mExecute(parameter);
    }
}
