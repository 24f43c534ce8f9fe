/*
 * Lists the player's friends for map play. When one is picked, it stores that friend's player id
 * in QuestSelect.selectMapFriend and pushes the friend map view that reads it. The friend list is
 * requested only on the first activation. Every activation then completes the base activation,
 * calls whenFinished and runs the MapPlayFriend theater story check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapSelectFriendViewController : MenuViewController
{
    private const int bannerSize = 110;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private tk2dUIScrollableArea area;

    private bool init;

    public override void OnCreate()
    {
    }

    public override void OnActivated(Action whenFinished)
    {
        if (!init)
        {
            // The base activation is deferred until the list response arrives, so whenFinished
            // runs only after the banners exist.
            StartCoroutine(WWWHelper.RequestMapFriendList((res) =>
            {
                CreateList(res.friends);
                
                base.OnActivated(() =>
                {
                    Util.Invoke(whenFinished); //若干遅延してでも、Viewを再表示させる方が嬉しいかも.

                    StartCoroutine(Routine_AfterActivated());
                });
            }));

            this.init = true;
        }
        else
        {
            base.OnActivated(() =>
            {
                Util.Invoke(whenFinished); //若干遅延してでも、Viewを再表示させる方が嬉しいかも.

                StartCoroutine(Routine_AfterActivated());
            });
        }
    }

    private IEnumerator Routine_AfterActivated()
    {
        IEnumerator routine = SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(
            new TheaterStoryTriggerChecker(TheaterStoryTriggerType.MapPlayFriend, story => { return true; })
        );

        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    private void CreateList(MapOperation.MapFriendModel[] list)
    {
        // Existing banners are destroyed first so a rebuild does not stack on old entries; Unity
        // removes them at the end of the frame, not immediately.
        foreach (Transform child in this.content.transform)
        {
            Destroy(child.gameObject);
        }

        int offset = 0;

        foreach (var map in list)
        {
            UIFactory.CreateMapFriend()
                .Set(this.content, offset, map, whenSelect);

            // Here the offset grows by bannerSize and is handed to Set, so four friends give a
            // content length of 440.
            offset += MapSelectFriendViewController.bannerSize;
        }

        this.area.ContentLength = Mathf.Max(0, offset);
    }

    private void whenSelect(FriendOperation.FriendModel model)
    {
        // This must be written before pushing the view, because MapSelectFriendMapViewController
        // reads it when it first activates.
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectMapFriend = model.playerId;

        navigation.PushView(MenuFactory.CreateMapFriendMapView, null);
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        header.Setup("map_title_04", TriggerBack, -10f);
    }
}
