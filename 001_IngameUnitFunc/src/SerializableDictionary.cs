using System;
using System.Collections.Generic;

/// <summary>
/// A dictionary that can be kept in a serialized field of a component.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
