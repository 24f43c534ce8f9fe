/*
 * Plays the gacha reveal for a list of drawn units, one unit at a time. Setup picks coffin and
 * cover sprites from the unit's rarity and whether gems were spent, prepares the result
 * controller, fades in, and stores a closure that either moves to the next unit or, after the last
 * one, swaps to the result view. TriggerStart is the tap handler: AnimPhase decides whether a tap
 * starts the animation, jumps it forward, skips the result or finishes it. Routine_PhaseShift
 * blanks the phase for a short wait so that taps in between are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class GachaStageViewController : MenuViewController
{
    [SerializeField]
    private GachaStageResultController resultController;

    [SerializeField]
    private GameObject coffinObj;

    [SerializeField]
    private GameObject coverObj;
    private tk2dSprite coffinSprite;
    private tk2dSprite coverSprite;

    [SerializeField]
    private UITouchController StartBtn;

    private static readonly string[] normalCoffins = new string[]{ "scfx_gacha_11_coffin_friend_low", "scfx_gacha_10_coffin_friend_b", "scfx_gacha_09_coffin_friend_as" };
    private static readonly string[] rareCoffins = new string[]{ "scfx_gacha_07_coffin_rare_low", "scfx_gacha_06_coffin_rare_b", "scfx_gacha_05_coffin_rare_as" };
    private const string normalCover = "scfx_gacha_08_coffin_friend_support_cover";
    private const string rareCover = "scfx_gacha_04_coffin_rare_cover";

    /// <summary>
    /// Built anew by each Setup call and captures units, isGem and the current index, so it
    /// finishes the unit that Setup last prepared.
    /// </summary>
    private Action WhenResultFinish;

    /// <summary>
    /// Starts as AnimPhase_None, in which TriggerStart ignores taps. The fade-in at the end of
    /// Setup moves it to AnimPhase_StartWait, and Routine_PhaseShift puts it back to None while it
    /// waits.
    /// </summary>
    private int AnimPhase = AnimPhase_None;
    private const int AnimPhase_None = -1;
    private const int AnimPhase_StartWait = 0;
    private const int AnimPhase_SkipWait = 1;
    private const int AnimPhase_SkipResultWait = 2;
    private const int AnimPhase_ResultWait = 3;

    private static readonly int[] SeEvolve = new[]
    {
        3096,
        3097,
        3098,
        3099,
        3100,
        3101,
        3102,
        3103,
    };

    public override void OnCreate()
    {
        // The tk2d sprites are cached here so that Setup can swap their images.
        GameObjectHelper.GetComponent(this.coffinObj, out this.coffinSprite);
        GameObjectHelper.GetComponent(this.coverObj, out this.coverSprite);

        this.StartBtn.SetInputLockSecToShort();
    }

    /// <summary>
    /// index picks which of units is shown. Example: a gem draw of a rarity 4 unit gets
    /// rareCoffins[1], and a non-gem draw of rarity 3 falls to the default and gets
    /// normalCoffins[2].
    /// </summary>
    public void Setup(PlayerUnitBaseModel[] units, bool isGem, int index = 0)
    {
        var master = UnitManager.Instance.GetMaster(units[index].unitId);
        if (isGem)
        {
            this.coverSprite.SetSprite(rareCover);
            switch(master.rarity)
            {
                case 5:
                case 6:
                    this.coffinSprite.SetSprite(rareCoffins[2]);
                    break;
                case 4:
                    this.coffinSprite.SetSprite(rareCoffins[1]);
                    break;
                default:
                    this.coffinSprite.SetSprite(rareCoffins[0]);
                    break;
            }
        }
        else
        {
            this.coverSprite.SetSprite(normalCover);
            switch(master.rarity)
            {
                case 1:
                    this.coffinSprite.SetSprite(normalCoffins[0]);
                    break;
                case 2:
                    this.coffinSprite.SetSprite(normalCoffins[1]);
                    break;
                default:
                    this.coffinSprite.SetSprite(normalCoffins[2]);
                    break;
            }
        }

        // Runs when the player taps through a finished result. With three units, the first call
        // raises index to 1, fades out, runs Setup for units[1], hides the old result and restarts
        // GachaStageStart at normal speed. The third call raises index to 3, which equals
        // units.Length, so it swaps to the result view with all three units.
        this.WhenResultFinish = () =>
            {
                SaveManager.Instance.FinishRequest();

                // The tutorial step is advanced only when the user is on one of these two step
                // ids.
                if (UserManager.Instance.User.IsInTutorial)
                {
                    if (UserManager.Instance.User.tutorialId == 2100)
                    {
                        UserManager.Instance.User.tutorialId = TutorialStepMasterManager.Instance.GetNextStep(UserManager.Instance.User.tutorialId);
                    }
                    else if (UserManager.Instance.User.tutorialId == 6140)
                    {
                        UserManager.Instance.User.tutorialId = TutorialStepMasterManager.Instance.GetNextStep(UserManager.Instance.User.tutorialId);
                    }
                }

                index++;
                if (index >= units.Length)
                {
                    this.navigation.SwapView(MenuFactory.CreateGachaResultView, view =>
                        {
                            var resultView = ((GachaResultViewController)view);
                            resultView.SetParam(units);
                        });
                }
                else 
                {
                    OverlayManager.Instance.Fadeout(() =>
                        {
                            Setup(units, isGem, index);

                            this.resultController.gameObject.SetActive(false);//ここで結果画面をリセット
                            
                            this.GetComponent<Animation>()["GachaStageStart"].speed = 1.0f;
                            this.GetComponent<Animation>().Play("GachaStageStart");

                            OverlayManager.Instance.Fadein(() =>
                                {
                                    this.AnimPhase = AnimPhase_SkipWait;
                                });
                        });
                }
            };

        // The result controller calls back here when its reveal is done, which enables the tap
        // that calls WhenResultFinish.
        this.resultController.Setup(units[index].unitId, () =>
            {
                this.AnimPhase = AnimPhase_ResultWait;
            });

        OverlayManager.Instance.ShowFader();
        OverlayManager.Instance.Fadein(() =>
            {
                this.AnimPhase = AnimPhase_StartWait;
            });
    }

    #region MenuViewController

    public override void OnActivated(Action whenFinished)
    {
        // ヘッダ、フッタを隠す
        MenuUIManager.Instance.GlobalUIVisible = false;

        base.OnActivated(whenFinished);
    }

    public override void OnDeactivated(Action whenFinished)
    {
        // ヘッダ、フッタを表示する
        MenuUIManager.Instance.GlobalUIVisible = true;

        // ガチャ演出中にガチャボタンを触れないようにしたいので、例外だがここでロック
        MenuUIManager.Instance.GlobalTabLock = true;
        base.OnDeactivated(whenFinished);
    }

    #endregion

    private void TriggerStart()
    {
        switch (this.AnimPhase)
        {
            // On the first tap the intro animation plays, and skip taps are accepted after 0.1 s.
            case AnimPhase_StartWait:
                SoundManager.Instance.PlayOK();
                this.GetComponent<Animation>()["GachaStageStart"].speed = 1.0f;
                this.GetComponent<Animation>().Play("GachaStageStart");
                StartCoroutine(Routine_PhaseShift(AnimPhase_SkipWait, 0.1f));
                break;
            case AnimPhase_SkipWait:
                SoundManager.Instance.PlayOK();
                var time = this.GetComponent<Animation>()["GachaStageStart"].time;
                // At 0, or at or past the 5.5 s mark, the tap skips inside the result controller.
                // Otherwise it jumps the animation to 5.5 s and waits 1.1 s before accepting the
                // next tap.
                if(time >= 5.5f || time == 0.0f)
                {
                    resultController.Skip();
                }
                else
                {
                    this.GetComponent<Animation>()["GachaStageStart"].time = 5.5f;
                    StartCoroutine(Routine_PhaseShift(AnimPhase_SkipResultWait, 1.1f));
                }
                break;
            case AnimPhase_SkipResultWait:
                SoundManager.Instance.PlayOK();
                this.resultController.Skip();
                break;
            // The animation jumps to 5.5 s and taps are blanked for 1.1 s before WhenResultFinish
            // is called to advance.
            case AnimPhase_ResultWait:
                SoundManager.Instance.PlayOK();
                this.GetComponent<Animation>()["GachaStageStart"].time = 5.5f;
                StartCoroutine(Routine_PhaseShift(AnimPhase_SkipResultWait, 1.1f));
                WhenResultFinish();
                break;
        }
    }

    private IEnumerator Routine_PhaseShift(int phase, float wait)
    {
        // Taps are ignored until the wait ends, and the target phase is set only after that.
        this.AnimPhase = AnimPhase_None;

        yield return new WaitForSeconds(wait);

        this.AnimPhase = phase;
    }

    private void PlaySe(int phase)
    {
        // phase indexes SeEvolve, so it must be 0 to 7.
        SoundManager.Instance.PlayOneShot(SeEvolve[phase]);
    }
}
