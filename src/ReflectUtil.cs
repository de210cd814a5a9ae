/*
 * Sets a property on an object from a string, choosing how to convert the string by checking the
 * property's type.
 */
using System;
using System.Reflection;

public class ReflectUtil
{
    /// <summary>
    /// 设置属性
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <param name="value">值</param>
    /// <param name="pi">PropertyInfo</param>
    /// <param name="obj">对象</param>
    public static void PiSetValue<T>(string value, PropertyInfo pi, T obj)
    {
        // IndexOf > 0 finds Boolean anywhere after the first character, so it matches both
        // System.Boolean and a nullable bool. The text is parsed as a number first, so "1" gives
        // true and "0" gives false, while "true" makes ToInt16 throw.
        if (pi.PropertyType.FullName.IndexOf("Boolean") > 0)//PropertyInfo PropertyType值格式System.Nullable`1[System.Boolean]
        {
            pi.SetValue(obj, Convert.ChangeType(Convert.ToInt16(value), Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType), null);
        }
        else if (pi.PropertyType.IsEnum)
        {
            pi.SetValue(obj, Convert.ToInt16(value), null);
        }
        else if (pi.PropertyType.FullName.IndexOf("String") > 0)//PropertyInfo PropertyType值格式System.String
        {
            // String properties receive the value unchanged.
            pi.SetValue(obj, Convert.ChangeType(value, Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType), null);
        }
        else if (string.IsNullOrEmpty(value))
        {
            pi.SetValue(obj, 0, null);
        }
        else
            pi.SetValue(obj, int.Parse(value), null);
    }

}
