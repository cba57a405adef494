using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
internal sealed class FieldIdAttribute : Attribute
{
	private int fieldId;

	public FieldIdAttribute(int id)
	{
		SetFieldId(id);
	}

	public int GetFieldId()
	{
		return fieldId;
	}

	private void SetFieldId(int id)
	{
		fieldId = id;
	}
}
