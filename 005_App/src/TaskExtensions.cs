using System.Threading.Tasks;
using System.Windows.Threading;

public static class TaskExtensions
{
    public static void ObserveException(this Task task)
    {
        // Attaching a continuation that reads Exception marks a fault as observed, so it is not
        // reported as unobserved.
        task.ContinueWith(t => t.IsFaulted || t.Exception != null);
    }

    public static void ObserveException(this DispatcherOperation dispatcherOperation)
    {
        dispatcherOperation.Task.ContinueWith(t => t.IsFaulted || t.Exception != null);
    }
}
