/*
 * Copies objects field by field through reflection, and reads loosely typed values into bool, int,
 * float or string, falling back to a caller-supplied default when the value is null or of another
 * type.
 */
using UnityEngine;
using System;
using System.Reflection;

public static class ObjectHelper
{
  /// <summary>
  /// Copies every public field value of src onto dest using the fields of E, so reference-typed
  /// fields end up shared by both objects.
  /// </summary>
  public static void ShallowCopyFields<E>(E dest, E src)
  {
    Type type = typeof(E);

    foreach(FieldInfo fieldInfo in type.GetFields())
    {
      object valueCopied = fieldInfo.GetValue(src);
      fieldInfo.SetValue(dest, valueCopied);
    }
  }

  public static T Clone<T>(T model) where T : class, new()
  {
    if (model == null) {
      return null;
    }

    T instance = new T();
    ObjectHelper.ShallowCopyFields<T>(instance, model);
    return instance;
  }

  public static bool getBool(object valueOrig, bool defaultValue = false)
  {
    if (valueOrig != null && valueOrig is bool) {
      return (bool)valueOrig;
    }
    return defaultValue;
  }

  public static int getInt(object valueOrig, int defaultValue = 0)
  {
    if (valueOrig != null) {
      if (valueOrig is int) {
        return (int)valueOrig;
      }
      // A float is truncated toward zero, so 2.9f gives 2 and -2.9f gives -2; any other type falls
      // to the default.
      if (valueOrig is float) {
        return (int)(float)valueOrig;
      }
    }
    return defaultValue;
  }

  public static float getFloat(object valueOrig, float defaultValue = 0f)
  {
    if (valueOrig != null) {
      if (valueOrig is float) {
        return (float)valueOrig;
      }
      if (valueOrig is int) {
        return (int)valueOrig;
      }
    }
    return defaultValue;
  }

  public static string getString(object valueOrig, string defaultValue = null)
  {
    if (valueOrig != null && valueOrig is string) {
      return (string)valueOrig;
    }
    return defaultValue;
  }
}
