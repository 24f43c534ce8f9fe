/*
 * Start builds Main once and runs four 1000-iteration loops. They cast an array to IList, assign
 * to a nullable int, run foreach over an empty List and call TryGetValue on an empty Dictionary.
 * Results are discarded and nothing is logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class GcAllocCaseTest : MonoBehaviour {

	class Main {

		int[] intArray = new int[]{1,2,3};
		string[] stringArray = new string[]{"1","2","3"};
		Dictionary<int,int> dict = new Dictionary<int, int>();

		public Main () {
		}

		public void ArrayToIListTest () {
			ArrayToIListTest(intArray);
			ArrayToIListTest(stringArray);
		}

		/// <summary>
		/// Generic, so the same loop runs for the int array and the string array.
		/// </summary>
		public void ArrayToIListTest<T> (T[] arr) {
			for(int i = 0; i < 1000; i++) {
				IList<T> il = arr;
				var v = il.safeGet(0);
			}
		}

		public void NullableTest () {
			int? v = null;
			for(int i = 0; i < 1000; i++) {
				v = i;
				v = null;
			}
		}

		public void ForeachTest () {
			var v = new List<int>();
			for (var i = 0; i < 1000; i++) {
				foreach (var value in v) {
					int hoge = 0;
				}
			}
		}

		public void DictionaryTryGetValueTest () {
			for (var i = 0; i < 1000; i++) {
				int v;
				// The dictionary is never filled, so every lookup misses and v gets 0.
				dict.TryGetValue(i, out v);
			}
		}
	}

	void Start () {
		var main = new Main();
		main.ArrayToIListTest();
		main.NullableTest();
		main.ForeachTest();
		main.DictionaryTryGetValueTest();
	}

}
