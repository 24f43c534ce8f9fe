/*
 * Shows a map count as "now/max 枚" and holds three dialog button callbacks. Each trigger hides the
 * dialog through DialogManager and passes along the matching callback.
 */
namespace FriendList
{
	using UnityEngine;
	using System;
	
	public class FriendTakeMapController : MonoBehaviour
	{
		[SerializeField]
		private GameObject numObj;
		
		private TextMesh numLabel;
		private Action[] whenButton;
		
		void Awake()
		{
			this.numLabel = GameObjectHelper.GetComponent<TextMesh>(this.numObj);
			
			// Index 0 holds maps, 1 cancel and 2 take; Set fills all three.
			this.whenButton = new Action[3];
		}
		
		public void Set(int mapNow, int mapMax, Action maps, Action cancel, Action take)
		{
			// For example, mapNow 3 and mapMax 10 give "3/10 枚".
			this.numLabel.text = string.Format("{0}/{1} 枚", mapNow, mapMax);
			this.whenButton[0] = maps;
			this.whenButton[1] = cancel;
			this.whenButton[2] = take;
		}
		
		private void TriggerMaps()
		{
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenButton[0]);
		}
		
		private void TriggerCancel()
		{
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenButton[1]);
		}
		
		private void TriggerTake()
		{
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenButton[2]);
		}
	}
}
