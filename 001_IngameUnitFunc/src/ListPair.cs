/*
 * Pairs a writable list with a read-only wrapper over it, so changes made through ListW show
 * through ListR.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// 書き込み可能なListと、
/// 公開用Listをセットにするクラス
/// </summary>
public class ListPair<E>
{
	public ListPair()
	{
		ListW = new List<E> ();
		ListR = ListW.AsReadOnly ();
	}

	public List<E> ListW
	{
		get;
		private set;
	}

	public ReadOnlyCollection<E> ListR
	{
		get;
		private set;
	}
}
