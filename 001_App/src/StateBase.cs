/// <summary>
/// Holds the shared SerialPortConfig for derived states; all seven hooks are empty virtuals, so
/// subclasses such as ConfirmState override only the ones they use.
/// </summary>
internal class StateBase
{
    protected SerialPortConfig stateMachine;

    public StateBase(SerialPortConfig state)
    {
        this.stateMachine = state;
    }

    public virtual void OnEnter()
    {
    }

    public virtual void Advance()
    {
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
    }

    public virtual void OnCancel()
    {
    }

    public virtual void OnError()
    {
    }
}
