/*
 * One shared zero-length T array, also exposed as a fixed-size IList.
 */
using System.Collections.Generic;

public static class EmptyCollections<T>
{
	public static readonly T[] Array = new T[0];
	public static readonly IList<T> List = Array;
}
