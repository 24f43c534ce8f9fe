/*
 * Shows home-screen event banners in a chain, one dialog per banner. getViewStartIndex sizes the
 * saved view-time array to the banner list, skips recently seen banners starting from 0, and
 * returns the first index to show. Setup at that index records the view time, swaps in the banner
 * sprite and, when another banner follows, stores in slot 0 a callback that opens a new
 * EventBannerDialog at idx + 1. Tapping the banner hides the dialog and passes its model to
 * TriggerEventBanner, and TriggerButton2 hides the dialog with the slot 0 callback.
 */
using UnityEngine;
using System;
using UniRx;

public class EventBannerDialogController : DialogController
{
    [SerializeField] private GameObject[] buttonObjs;
    private Action[] whenButton;
    [SerializeField] private tk2dSlicedSprite yesButtonSprite;

    private IDisposable loadingWatcher;

    [SerializeField] private tk2dSprite banner;
    private HomeOperation.EventBannerModel banner_data;

    private void Awake() {
        whenButton = new Action[buttonObjs.Length];
    }

    public void Setup( HomeOperation.EventBannerModel[] data , int idx , Action<HomeOperation.EventBannerModel> TriggerEventBanner , bool isSaveViewTime = true )
    {
		// An idx at or past data.Length has no banner. In that case slot 0 is cleared and the
		// dialog hides immediately.
		if( idx < data.Length )
		{
            if(isSaveViewTime)
            {
                // 表示した時間の設定
                if( SaveManager.Instance.SaveData.homeEventBannerViewTime[ idx ] == null )
                {
                    SaveManager.Instance.SaveData.homeEventBannerViewTime[ idx ] = new EventBannerSaveModel();
                }
                SaveManager.Instance.SaveData.homeEventBannerViewTime[ idx ].readedTime = DateTimeManager.Instance.NowJst;
                SaveManager.Instance.SaveData.homeEventBannerViewTime[ idx ].bannerId = data[ idx ].bannerId;
                SaveManager.Instance.Save();
            }


			// バナーを表示
			banner_data = data[ idx ];
            var bssparticle = BundleSpriteSwitcher.AddComponentTo( banner );
            string SpriteName = ResourceHelper.GetEventBannerName( banner_data.bannerId );
            bssparticle.SwitchForSingleSprite( SpriteName );

            // 次のバナーがあるなら遷移ボタンを登録
            if( (idx + 1) < data.Length )
            {
                // The closure captures data, idx and TriggerEventBanner, so each chained dialog
                // receives the next index and the same tap handler. The last banner leaves slot 0
                // null.
                whenButton[ 0 ] = ( ) =>
                {
                    DialogManager.Instance.ShowDialogWithName<EventBannerDialogController>( "EventBannerDialog" , ( dialog ) =>
                    {
                        dialog.Setup( data , idx + 1 , ( bannerData ) =>
                        {
                            TriggerEventBanner( bannerData );
                        } );
                    } );
                };

            }
            else
            {
                whenButton[ 0 ] = null;
            }
		}
        else
        {
            whenButton[ 0 ] = null;
            // ここに通ることはありえないが念の為Closeボタンの代わりが機能するように 
            Hide( () => { } );
        }

        // バナーのタップアクションを設定
        var ucBanner = banner.gameObject.GetComponentWithAssert<UITouchController>();
        // This handler uses banner_data, the model set earlier in this call. Each Setup call adds
        // another onClick handler.
        ucBanner.onClick += () =>
        {
            Hide( () =>
            {
                TriggerEventBanner( banner_data );
            } );
        };
    }

    /// <summary>
    /// 開始するバナーのListIndexをさがす
    /// 
    /// 見つかった場合はそのインデックスを返す
    /// </summary>
    public static int getViewStartIndex( HomeOperation.EventBannerModel[] data )
    {
        int startidx = 0;

        // If the saved array length differs from the banner count, it is replaced with an empty
        // array of that length, and every stored view time is lost.
        if( SaveManager.Instance.SaveData.homeEventBannerViewTime.Length != data.Length )
        {
            SaveManager.Instance.SaveData.homeEventBannerViewTime = new EventBannerSaveModel[data.Length];
        }

        // 適切なインデックスを探す
		while (startidx < data.Length)
		{
            // 表示した時間よりも後なら表示
			if (SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx] != null)
			{
				// A banner is skipped only when all three hold: its saved readedTime is at or
				// after BorderTime, its saved bannerId equals the current one, and it was read
				// within the last root_EventBannerCoolTimeSec seconds. Example: with a 3600-second
				// cool time, the same id read 10 minutes ago after the border is skipped.
				if (SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].readedTime >= DateTimeManager.Instance.BorderTime  &&
						// 値が同じならクールタイムありなら消す
						(SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].bannerId == data[startidx].bannerId &&
							SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].readedTime >=
							DateTimeManager.Instance.NowJst.AddSeconds(-SettingManager.Instance.Settings.root_EventBannerCoolTimeSec)))
				{ 
					startidx++;
					continue;
				}
			}


            // 表示した時間の設定
			if (SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx] == null)
			{
				SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx] = new EventBannerSaveModel();
                // 初期値設定
                SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].bannerId = 0;
                SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].readedTime = DateTimeManager.Instance.NowJst;
                break;
			}


			// An entry that is not skipped is stamped with the current time and bannerId, saved,
			// and chosen as the start.
			SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].readedTime =  DateTimeManager.Instance.NowJst;
			SaveManager.Instance.SaveData.homeEventBannerViewTime[startidx].bannerId = data[startidx].bannerId;
			SaveManager.Instance.Save();
			break;
		}

        // If every banner is skipped, or data is empty, the result equals data.Length. Setup
        // treats that value as having no banner and hides the dialog.
        return startidx;
    }



    void TriggerButton2()
    {
        DialogManager.Instance.Hide( whenButton[0] );
    }
}
