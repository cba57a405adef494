// Stand-in for System.Windows.Interactivity's TriggerAction<T>, with the members this project's triggers call
// (CommandTrigger, CommandTriggerAction): an action attached to an element, that its trigger invokes.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element the action is attached to; null until Attach.</summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>Attaches the action to its element and calls OnAttached.</summary>
        public void Attach(DependencyObject element)
        {
            AssociatedObject = (T)element;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }

        protected abstract void Invoke(object parameter);
    }
}
