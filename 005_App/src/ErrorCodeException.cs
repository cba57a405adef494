using System;

/// <summary>
/// Exception that carries an error code.
/// </summary>
internal sealed class ErrorCodeException : ApplicationException
{
    private SslErrorCode errorCode;

    /// <summary>
    /// Constructor with a message and its source.
    /// </summary>
    /// <param name="message"></param>
    public ErrorCodeException(string message, string source, SslErrorCode code)
        : base(message + "\t" + source)
    {
        SetErrorCode(code);
    }

    /// <summary>
    /// Constructor with a message only.
    /// </summary>
    /// <param name="message"></param>
    public ErrorCodeException(string message, SslErrorCode code)
        : base(message)
    {
        SetErrorCode(code);
    }

    /// <summary>
    /// Returns the code given at construction; it cannot change afterwards.
    /// </summary>
    public SslErrorCode GetDetail()
    {
        return errorCode;
    }

    private void SetErrorCode(SslErrorCode code)
    {
        errorCode = code;
    }
}
