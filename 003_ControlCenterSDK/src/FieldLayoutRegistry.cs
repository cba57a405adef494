using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// 維護類別/欄位是否符合 <see cref="BinaryContractAttribute"/> <see cref="FieldIdAttribute"/> 的要求
/// </summary>
static class FieldLayoutRegistry
{
    private readonly static Dictionary<Type, FieldInfo[]> dict = new Dictionary<Type, FieldInfo[]>();

    static FieldLayoutRegistry()
    {
        // Runs once per AppDomain; a single invalid marked type makes the type initializer throw,
        // and every later use of the registry fails.
        foreach (Type p in OpenClassesWithNecessaryAttribute(Assembly.GetExecutingAssembly()))
            dict[p] = GetSortedFields(p);
    }

    private static Type[] OpenClassesWithNecessaryAttribute(Assembly assembly)
    {
        // Only types carrying exactly one BinaryContractAttribute, inherited ones included, are
        // registered.
        return LoadableTypes(assembly).Where(type => type.GetCustomAttributes(typeof(BinaryContractAttribute), true).Length == 1).ToArray();
    }

    /// <summary>
    /// The assembly's types that load; where a type's own dependency is missing (WPF under Mono), the
    /// others are still registered.
    /// </summary>
    private static Type[] LoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types.Where(type => type != null).ToArray();
        }
    }

    private static bool NecessaryInfoIsOK(Type type)
    {
        if (FieldsIncludeNecessaryAttribute(type) && AttributesIsContiguous(type))
            return true;
        return false;
    }

    /// <summary>
    /// 檢查類別中的必要欄位屬性是否都有
    /// </summary>
    private static bool FieldsIncludeNecessaryAttribute(Type type)
    {
        FieldInfo[] fields = type.GetFields();
        Func<FieldInfo, bool> isOK = field => field.GetCustomAttributes(typeof(FieldIdAttribute), true).Length == 1;
        // Every public field must carry exactly one FieldIdAttribute; a type with no public fields
        // passes.
        return fields.All(isOK);
    }

    /// <summary>
    /// 檢查必要屬性是否沒有重複及空缺
    /// </summary>
    private static bool AttributesIsContiguous(Type type)
    {
        List<int> required = new List<int>();
        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo p in fields)
        {
            // Safe to index only because FieldsIncludeNecessaryAttribute has already confirmed one
            // attribute per field.
            FieldIdAttribute attribute = p.GetCustomAttributes(typeof(FieldIdAttribute), true)[0] as FieldIdAttribute;
            required.Add(attribute.GetFieldId());
        }

        required.Sort();

        if (required.Count == 0) // 如果沒有任何欄位，那也是合法的
            return true;

        // After sorting, first id 0 and last id Count-1 rule out gaps only when ids are distinct;
        // ids 0,1,1,3 with Count 4 also pass this check.
        return required[0] == 0 && required[required.Count - 1] == required.Count - 1;
    }

    /// <summary>
    /// 將必要欄位屬性排序，回傳 <see cref="FieldInfo"/> 陣列
    /// </summary>
    /// <exception cref="Exception">type 類別的欄位不是必要欄位，或必要欄位並不合法。</exception>
    private static FieldInfo[] GetSortedFields(Type type)
    {
        if (!NecessaryInfoIsOK(type))
            throw new Exception(string.Format(StringDecoder.DecodeString(1400906184), type.Name));

        FieldInfo[] fields = type.GetFields();
        FieldInfo[] ret = fields;
        // ret and fields are the same array, so sorting ret also orders the array returned.
        Array.Sort(ret, new FieldOrderComparer());
        return fields;
    }

    /// <summary>
    /// 回傳類別的必要欄位列表
    /// </summary>
    /// <typeparam name="T">必要欄位的類別</typeparam>
    /// <exception cref="Exception">T 不存在</exception>
    public static FieldInfo[] GetCachedFields<T>()
    {
        return GetCachedFields(typeof(T));
    }

    /// <summary>
    /// 回傳類別的必要欄位列表
    /// </summary>
    /// <exception cref="Exception">type 不存在</exception>
    public static FieldInfo[] GetCachedFields(Type type)
    {
        FieldInfo[] fields = null;
        // Only types registered in the static constructor are found; any other type throws.
        if (!dict.TryGetValue(type, out fields))
            throw new Exception();
        return fields;
    }
}
