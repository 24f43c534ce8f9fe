/*
 * Shows the purchase history list. Setup stores the back callback and requests the log from the
 * server with retry; when the result arrives it hides the loading overlay. It then fills the item
 * list with one row per log entry, and shows the empty-list marker when there are no entries.
 * TriggerBack only invokes the stored callback.
 */
using UnityEngine;

public class PurchaseLogUIController : MenuUIController {
	[SerializeField]
	GameObject itemListOBj;
	ItemListController itemList;
	[SerializeField]
	GameObject ListEmptyObj;
    System.Action onCompleted;
    // Use this for initialization
	void Awake () {
		itemList=GameObjectHelper.GetComponent<ItemListController>(itemListOBj);
		// Hidden by default; only Setup turns it on, and only when the response holds zero logs.
		ListEmptyObj.SetActive(false);
	}

    /// <summary>
    /// Setup and show.
    /// この画面で完結する全体画面タッチバック
    /// </summary>
    public void Setup(System.Action _onCompleted ) {
        onCompleted = _onCompleted;

		// Get list
		RequestPurchaseLog((PurchaseLogResultModel res)=>{
			// Check
			if(res.logs.Length == 0){
				ListEmptyObj.SetActive(true);
			}
			// Setup
			itemList.Setup(
				res.logs.Length,
				CreatePurchaseLogItem,
				(obj, index) => {
					PurchaseLogItemController script = GameObjectHelper.GetComponent<PurchaseLogItemController>(obj);
					script.Setup(res.logs[index]);
				}
			);
		});
    }


	void RequestPurchaseLog(System.Action<PurchaseLogResultModel> onCompleted){
		WWWHelper.RequestWithRetry(
			(PurchaseLogOperation ope)=>{
				ope.Setup();	
			},
			(PurchaseLogResultModel res)=>{
				OverlayHelper.HideLoading(); 
				Util.Invoke(onCompleted,res); 
			}
		);
	}

	// 購入履歴アイテム作成
	GameObject CreatePurchaseLogItem() {
	    PurchaseLogItemController script = UIFactory.CreatePurchaseLogItem();
	    return script.gameObject;
	}

    void TriggerBack() {
        Util.Invoke(onCompleted);
    }
}
