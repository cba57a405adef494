using System;

/// <summary>
/// Thrown by RouterMessage when a value carries a type tag it does not know.
/// </summary>
internal sealed class ProtocolException : Exception
{
}
