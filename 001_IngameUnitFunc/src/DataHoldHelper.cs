/*
 * Caches one model with an expiry: the holdData setter stamps the JST receive time, and the getter
 * clears the value once HoldSec seconds have passed.
 */
using System;

using UnityEngine;

public class DataHoldHelper<T> where T : WWWModel
{
	private T data;
	private DateTime lastReceive = new DateTime(0);

	private int HoldSec = 300;

	// デフォルトは５分で値クリア
	public DataHoldHelper( ) { }
	public DataHoldHelper( int holdSec ) { HoldSec = holdSec; }

	public T holdData
	{
		get {
			// Expiry is inclusive, so at exactly 300 seconds the value is already gone; getData
			// skips this check.
			if(( DateTimeManager.Instance.NowJst - lastReceive ).TotalSeconds >= HoldSec ) {
				data = null;
			}
			return data;
		}
		set {
			lastReceive = DateTimeManager.Instance.NowJst;
			data = value;
		}
	}
	public T getData { get { return data; } }
	public void clear() { data = null; }
	public DateTime LastReceive { get { return lastReceive; } }
}
