/*
 * Swaps the sprite between "walk" and "atk" once per second from a coroutine started in Start; the
 * first swap, after one second, shows "walk".
 */
using UnityEngine;
using System.Collections;

public class TestUnitController : MonoBehaviour {
	private	tk2dSprite sprite;
	void Awake(){
		this.sprite=GameObjectHelper.GetComponent<tk2dSprite>(this.gameObject);
	}
	void Start () {
		StartCoroutine(this.SpriteUpdateProcess());
	}
	private IEnumerator SpriteUpdateProcess () {
		 bool on=false;
		 while (true) {
				yield return new WaitForSeconds(1);
				this.sprite.SetSprite(on ?  "atk" : "walk");
				on =! on;
		}
	}
}
