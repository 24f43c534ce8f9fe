/*
 * Shows the user's name, coin count and gem count, re-reading them from the user manager in Start
 * and every frame.
 */
using UnityEngine;

public class UserStatusPanelController : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite titleSprite;
	
	private TextMesh nameText;
	private TextMesh coinText;
	private TextMesh stoneText;
	private TextMesh levelText;
	
	private void Awake()
	{
		// The text meshes are found by child name, so the children must be called name, coinText
		// and gemText.
		nameText = GameObjectHelper.GetComponent<TextMesh>(transform.FindChild("name").gameObject);
		coinText = GameObjectHelper.GetComponent<TextMesh>(transform.FindChild("coinText").gameObject);
		stoneText = GameObjectHelper.GetComponent<TextMesh>(transform.FindChild("gemText").gameObject);
	}
	
	private void Start()
	{
		Refresh();
	}
	
	private void Update()
	{
		Refresh();
	}
	
	private void Refresh()
	{
		nameText.text = SingletonMonoBehaviour<UserManager>.Instance.UserName;
		int coin = Mathf.Min(SingletonMonoBehaviour<UserManager>.Instance.User.coin, 999999999); // 有料石 + 無料石ダイヤ上限は 999,999,999 個
        int remOrb = Mathf.Min(SingletonMonoBehaviour<UserManager>.Instance.User.gem, 999999); // 有料石 ダイヤ上限は 999,999 個
        
		coinText.text = StringHelper.Commalize(coin);
        // The counts are clamped before formatting; e.g. 1,200,000 gems become the 999999 cap
        // before Commalize formats them.
        stoneText.text = StringHelper.Commalize(remOrb);
	}
	
	public tk2dSprite TitleSprite {
		get { return titleSprite; }
	}
	
	private void TriggerPurchase()
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowPurchase(() => {});
	}
}
