/*
 * Copies an untyped sequence into a List<T> whose T is the most derived class shared by the
 * runtime types of all its items, found by reflection.
 */
using System.Collections;
using System.Collections.Generic;
using System;

sealed class TypedListBuilder
{
    public static IEnumerable ToTypedList(IEnumerable definition)
    {
        // The sequence is enumerated twice, once for the types and once for the copy, so it must
        // yield the same items both times.
        Type elementType = GetElementType(definition);
        Type listType = typeof(List<>).MakeGenericType(new Type[] { elementType });
        IList list = (IList)listType.GetConstructor(Type.EmptyTypes).Invoke(null);
        foreach (object item in definition)
            list.Add(item);
        return list;
    }
    public static Type GetElementType(IEnumerable sequence)
    {
        Type[] types = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<object>(sequence), (o) => { return o.GetType(); }));
        return GetCommonBaseType(types);
    }

    public static Type GetCommonBaseType(Type[] types)
    {
        if (types.Length == 0)
            return typeof(object);

        Type mostDerivedType = types[0];
        // Climbs the candidate's base chain until it accepts each next type; e.g. {string, string}
        // stays string, while {string, int} climbs to object. Interfaces are not considered, and
        // an empty input yields object.
        for (int i = 1; i < types.Length; i++)
        {
            if (types[i].IsAssignableFrom(mostDerivedType))
                mostDerivedType = types[i];
            else
                while (!mostDerivedType.IsAssignableFrom(types[i])) 
                    mostDerivedType = mostDerivedType.BaseType;
        }
        return mostDerivedType;
    }
}
