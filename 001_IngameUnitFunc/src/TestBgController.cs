/*
 * Fades the sprite between black and white, reversing direction every second: at time 0.25 it is
 * 0.25 grey, and after the flip it is 0.75.
 */
using UnityEngine;

public class TestBgController : MonoBehaviour {
	private	tk2dSprite sprite;
	private	bool flag;
	private	float time;
	void Awake(){
		this.sprite=this.gameObject.GetComponent	<tk2dSprite>();
	}

	void Update () {
		float v=this.flag?(1.0f-this.time):this.time;
		this.sprite.color=new Color (v,v,v,1);
		this.time+=Time.deltaTime;
		if(1<=this.time){
			this.time=0;
			this.flag=!this.flag;
		}
	}
}
