/// <summary>
/// Mutable holder for a validation outcome: a validity flag, an error message and the checked value
/// of type T, each set and read independently with no checks between them.
/// </summary>
public sealed class ValidationResult<T>
{
    private bool isValid;
    private string errorMessage;
    private T value;

    public bool IsValid()
    {
        return this.isValid;
    }

    public void SetValid(bool valid)
    {
        this.isValid = valid;
    }

    public string ErrorMessage
    {
        get
        {
            return this.errorMessage;
        }
        set
        {
            this.errorMessage = value;
        }
    }

    public T GetValue()
    {
        return this.value;
    }

    public void SetValue(T newValue)
    {
        this.value = newValue;
    }
}
