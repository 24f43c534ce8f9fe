// Replacement for the UniRx library (UniRx.Unit): the value of a stream that carries no data.
using System;

namespace UniRx
{
	[Serializable]
	public struct Unit : IEquatable<Unit>
	{
		static readonly Unit defaultValue = new Unit();

		public static Unit Default { get { return defaultValue; } }

		public bool Equals(Unit other) { return true; }
		public override bool Equals(object obj) { return obj is Unit; }
		public override int GetHashCode() { return 0; }
		public override string ToString() { return "()"; }
	}
}
