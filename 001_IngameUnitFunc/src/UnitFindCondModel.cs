/*
 * Immutable pair of a condition type and value, printed as "typ:value".
 */
using UnityEngine;

public struct UnitFindCondModel
{
	public readonly int typ;
	public readonly int value;

	public UnitFindCondModel(int _typ, int _value)
	{
		this.typ = _typ;
		this.value = _value;
	}

	public override string ToString()
	{
		return string.Format("{0}:{1}", this.typ, this.value);
	}
}
