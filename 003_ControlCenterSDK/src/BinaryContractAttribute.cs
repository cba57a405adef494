using System;

/// <summary>
/// Marks a class or struct whose public fields, each with a <see cref="FieldIdAttribute"/>, are written
/// and read by <see cref="Serializer"/> in field-id order; <see cref="FieldLayoutRegistry"/> registers them.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
internal sealed class BinaryContractAttribute : Attribute
{
}
