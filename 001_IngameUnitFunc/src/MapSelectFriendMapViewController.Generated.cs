/*
 * Shows the maps of the friend whose id is stored in QuestSelect.selectMapFriend and opens a
 * chosen map's detail view in friend-map mode. On the first activation it requests that friend's
 * maps, keeps the remaining play count, builds the banner list and sets the count sprite. Only
 * after all that does it complete the base activation, and later activations skip the request.
 */
using System;
using System.Linq;
using UnityEngine;

public class MapSelectFriendMapViewController : MenuViewController
{
    private const int bannerSize = 150;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private tk2dUIScrollableArea area;

    [SerializeField]
    private GameObject prefabMapBase;

    [SerializeField]
    private tk2dSprite countRemainSprite;

    private bool init;
    private int countRemain;
    private MenuTitleCotroller headerTitle;

    public override void OnActivated(Action whenFinished)
    {
        if (!init)
        {
            StartCoroutine(WWWHelper.RequestMapFriendMap(
                SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectMapFriend, 
                (res) =>
                {
                    this.countRemain = res.countRemain;
                    CreateList(res.maps);
                    // The remaining count is used directly as an index into the sprite name array,
                    // so it must lie within that array's range.
                    this.countRemainSprite.SetSprite(Constants.FriendMapCountRemain_SpriteNames[res.countRemain]);
                    base.OnActivated(whenFinished);
                }
            ));

            // The flag is set as soon as the request starts, so an activation before the response
            // arrives goes straight to the base activation.
            this.init = true;
        }
        else
        {
            base.OnActivated(whenFinished);
        }
    }

    private void CreateList(PlayerMapModel[] list)
    {
        int offset = 0;

        foreach (var map in list)
        {
            GameObject obj = Instantiate(this.prefabMapBase);
            obj.transform.parent = this.content.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.SetLocalPositionY(offset);

            GameObjectHelper.GetComponent<MapSelectBannerController>(obj).Setup(map, this.whenSelect, null);

            offset -= 120;
        }

        // Banners step down by 120 each, so three maps give a content length of 360.
        this.area.ContentLength = Mathf.Max(0, -offset);
    }


    private void whenSelect(PlayerMapModel map)
    {
        navigation.PushView(MenuFactory.CreateMapFullDetailView, (obj) =>
        {
            ((MapFullDetailViewController)obj).Setup(map, MapFullDetailViewController.ButtonAction.FriendMap, this.countRemain);
        });
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        this.headerTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        this.headerTitle.Setup("map_title_01", TriggerBack, -10f);
    }

    /// <summary>
    /// OnCreateHeader must have run first, because this reuses the header component stored there.
    /// </summary>
    public void ReSetupHeader(string titleName, Action whenBack)
    {
        this.headerTitle.Setup(titleName, whenBack, -10f);
    }
}
