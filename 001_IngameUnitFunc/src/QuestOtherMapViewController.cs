/*
 * Menu view whose activation and deactivation only defer to the base class, apart from setting a
 * one-time init flag on first activation. Its header gets a title sprite, the back trigger and a
 * background size of 10.
 */
using UnityEngine;

public class QuestOtherMapViewController : MenuViewController {

    // ---- スクロールエリアの管理
    const int bannerSize=150;

	[SerializeField]
	private GameObject content;
	[SerializeField]
	private tk2dUIScrollableArea area;
    bool init;


    public override void OnActivated( System.Action whenFinished ) {

        base.OnActivated( whenFinished );

        if ( !init ) {
            init = true;
        }

    }

    public override void OnDeactivated( System.Action whenFinished ) {

        base.OnDeactivated( whenFinished );

    }


    void OnCreateHeader(GameObject menuHeaderObj) {
        MenuTitleCotroller titleCtrl = GameObjectHelper.GetComponent<MenuTitleCotroller>( menuHeaderObj );


		titleCtrl.Setup( "frd_dungeon_font_07",TriggerBack, -10.0f);


		titleCtrl.SetupBgSize(10);

    }
}
