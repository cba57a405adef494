/// <summary>
/// Start and Stop form a pair that begins and ends a component's work.
/// </summary>
internal interface ILifecycle
{
    void Start();

    void Stop();
}
