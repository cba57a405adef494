using System;
using System.Collections.Generic;
using System.Reflection;

/* Field info comparer; orders fields by their field id attribute */
internal sealed class FieldOrderComparer : IComparer<FieldInfo>
{
    /* Compare Method required by IComparer<FieldInfo> */
    public int Compare(FieldInfo x, FieldInfo y)
    {
        // Every compared field must carry a FieldIdAttribute; without one, indexing [0] throws
        // IndexOutOfRangeException.
        int _OrderX = ((FieldIdAttribute)x.GetCustomAttributes(typeof(FieldIdAttribute), true)[0]).GetFieldId();
        int _OrderY = ((FieldIdAttribute)y.GetCustomAttributes(typeof(FieldIdAttribute), true)[0]).GetFieldId();
        return _OrderX.CompareTo(_OrderY);
    }
}
