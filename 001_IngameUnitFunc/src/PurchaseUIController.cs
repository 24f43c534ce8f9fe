/*
 * Runs the gem shop screen. Awake wires the back button; when the user has an offer wall URL, it
 * also shows a banner that opens that URL and pushes the item list down by the banner height.
 * Setup stores the callbacks and starts RefleshInventoryStream, which initializes the store
 * inventory, resolves incomplete purchases and then builds one gem row per product; touching a row
 * starts a purchase. Any failure in that stream closes the screen, after a dialog when the error
 * is a purchase-system error. A purchase re-checks the inventory first, then shows a result
 * dialog; on errors it shows a dialog, and generic errors also rebuild the list.
 */
using System;
using UnityEngine;

using UniRx;

using Exceptions;

public class PurchaseUIController : MenuUIController {
    [SerializeField]
    GameObject itemListOBj;
    ItemListController itemList;
	[SerializeField]
	GameObject backBtnObj;
	[SerializeField]
	GameObject offerWallBannerObj;
	UITouchController offerWallBannerTouch;

    System.Action onCompleted;
    System.Action whenKessai;
    System.Action whenTokusho;
	System.Action whenLog;
	/// <summary>
	/// Banner height, used as both the extra scroll content length and the top margin of the list
	/// when the offer wall banner is shown.
	/// </summary>
	readonly int BannerSizeH=168;

    // Use this for initialization
    void Awake() {
		itemList=GameObjectHelper.GetComponent<ItemListController>(itemListOBj);

		var backScript=GameObjectHelper.GetComponentWithAssert<UITouchController>(backBtnObj);
		backScript.onClick+=TriggerBack;

		// オファーウォールボタン
		var url=SingletonMonoBehaviour<UserManager>.Instance.User.offerWallUrl;
		if(!string.IsNullOrEmpty(url)){
			offerWallBannerObj.SetActive(true);
			GameObjectHelper.GetComponent<UITouchController>(offerWallBannerObj,out offerWallBannerTouch);
			offerWallBannerTouch.onClick+=(()=>{
				Application.OpenURL(url);
			});
			offerWallBannerTouch.SetSeType(Types.SeType.Select);
			itemList.ContentLengthMargin=BannerSizeH;
			itemList.MarginTop=BannerSizeH;
		}
    }


    /// <summary>
    /// Setup and show.
    /// この画面で完結する全体画面タッチバック
    /// </summary>
    public void Setup(System.Action _onCompleted,  System.Action _whenLog,System.Action _whenTokusho) {
        onCompleted = _onCompleted;
		whenLog=_whenLog;
        whenTokusho=_whenTokusho;

		RefleshInventoryStream()
		.Subscribe(
			_=>{},
			ex=>{
				Types.ResponseCode rc=AppException.GetResponseCode(ex);
				// Purchase-system error codes get a dialog before the screen closes. The
				// Android-disabled code has its own text pair and every other code in that group
				// shares one. TriggerBack runs only after the dialog stream emits.
				if(ResponseCodeHelper.IsClPurchaseSystemGroup(rc)){
					string title=string.Empty;
					string body=string.Empty;
					switch(rc){
					case Types.ResponseCode.ClPurchaseSystemDisabledByAndroid:
						title=TextHelper.Get(21019);
						body=TextHelper.Get(21020);
						break;
					default:
						title=TextHelper.Get(21021);
						body=TextHelper.Get(21022);
						break;
					}
					SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(title,body)
					.Subscribe(_=>
						TriggerBack()
					);
				}else{
					// Any other error closes the screen at once, with no message.
					TriggerBack();
				}
			}
		);
    }

	IObservable<Unit> RefleshInventoryStream(){
		return 
			SingletonMonoBehaviour<PurchaseManager>.Instance.RequestInitInventory()
			.SelectMany(_=>SingletonMonoBehaviour<PurchaseManager>.Instance.CheckIncompletePurchase())
			.Do(_=>{
				var productList=SingletonMonoBehaviour<PurchaseManager>.Instance.GetProducts();
				// Setup
				itemList.Setup(
					productList.Count,
					CreateGemItem,
					(obj, index) => {
						var product=productList[index];
						GemItemController script = GameObjectHelper.GetComponent<GemItemController>(obj);
						script.Setup(product);
						// Captures this row's product, so the touch handler buys the product shown
						// in this row.
						script.OnTouch=()=>StartPurchase(product.id);
					}
				);
			});
	}

    // Gemアイテム作成
    GameObject CreateGemItem() {
        GemItemController script = UIFactory.CreateGemItem();
        script.SortingOrder=0;
        return script.gameObject;
    }

    void TriggerBack() {
        Hide(onCompleted);
    }

    void TriggerTokusho() {
        Util.Invoke(whenTokusho);
    }
    void TriggerKessai() {
        Util.Invoke(whenKessai);
    }
	void TriggerLog() {
		Util.Invoke(whenLog);
	}

	void StartPurchase(string productId){
		// Prepare
		SingletonMonoBehaviour<PurchaseManager>.Instance.RequestInitInventory()
		.Subscribe(_=>{
			// When an unfinished purchase remains, this touch only starts resolving it and the
			// requested purchase is not started; a new tap is needed to buy.
			if(SingletonMonoBehaviour<PurchaseManager>.Instance.HasIncompletePurchase){
				// 未完了購入のキック
				SingletonMonoBehaviour<PurchaseManager>.Instance.CheckIncompletePurchase().Subscribe();
			}else{
				StartPurchase2(productId);
			}
		});
	}


	void StartPurchase2(string productId){
		// Purchase
		SingletonMonoBehaviour<PurchaseManager>.Instance.PurchaseStream(productId)
		.SelectMany(
			res=>{
				var title=TextHelper.Get(21002);
				var message=string.Format(
					TextHelper.Get(21003)	// 「Gjエメラルドを %1個ゲットしちゃいました★彡」
					,res.increaseGem);		
				return SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(title,message);
			}
		)
		.Select(_=>Unit.Default)
		.Catch<Unit,AppException>(
			ex=>{
				if(ex.code==Types.ResponseCode.PurchaseAlreadyDone){
					// 購入完了しているか、購入キャンセルしている
					var title=TextHelper.Get(21002);	// ショップ
					var message=TextHelper.Get(21008);	// 購入できませんでした。恐れ入りますが、やり直しをお願いいたします。
					return SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(title,message);
				}
				// Rethrowing passes other app errors on to the generic System.Exception handler
				// below.
				throw ex;
			}
		)
		.Catch<Unit,System.Exception>(
			ex=>{
				var title=TextHelper.Get(21002);	// ショップ
				var message=TextHelper.Get(21006);	// 「なんかへんだぞ？幸せもっと分けてくれ(ξЭ゜)て言われた…(ノД‘｡)」
				return SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(title,message)
				.SelectMany(_=>RefleshInventoryStream());
			}
		)
		.Subscribe();
	}

}
