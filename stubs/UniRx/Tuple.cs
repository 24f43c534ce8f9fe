// Replacement for the UniRx library (UniRx.Tuple): a pair of values with Item1 and Item2, made by Tuple.Create.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public static class Tuple
	{
		public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
		{
			return new Tuple<T1, T2>(item1, item2);
		}
	}

	/// <summary>
	/// A class here, so a tuple is a reference that can be null and is allocated on each Create;
	/// UniRx declares Tuple as a struct.
	/// </summary>
	[Serializable]
	public class Tuple<T1, T2> : IEquatable<Tuple<T1, T2>>
	{
		readonly T1 item1;
		readonly T2 item2;

		public Tuple(T1 item1, T2 item2)
		{
			this.item1 = item1;
			this.item2 = item2;
		}

		public T1 Item1 { get { return item1; } }
		public T2 Item2 { get { return item2; } }

		public bool Equals(Tuple<T1, T2> other)
		{
			return !ReferenceEquals(other, null)
				&& EqualityComparer<T1>.Default.Equals(item1, other.item1)
				&& EqualityComparer<T2>.Default.Equals(item2, other.item2);
		}

		public override bool Equals(object obj) { return Equals(obj as Tuple<T1, T2>); }

		public override int GetHashCode()
		{
			return EqualityComparer<T1>.Default.GetHashCode(item1) * 31 + EqualityComparer<T2>.Default.GetHashCode(item2);
		}

		public override string ToString() { return "(" + item1 + ", " + item2 + ")"; }
	}
}
