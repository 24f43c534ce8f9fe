/*
 * Shows one icon for each visible status effect ("dress") on a unit and cycles through them.
 * RefleshDress rebuilds the list of icon names from the unit's dresser and its group's dresser,
 * then shows the first icon. Update moves to the next name each time one flash-clip length has
 * passed, wrapping back to the start. Icons of effects whose restTime is 1 play the flash
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// デバフアイコンをユニットに追随させる.
/// ユニットの生成時に貼り付ける.
/// </summary>
public class IngameDressIconController : MonoBehaviour {
    /// <summary>
    /// アイコンの画像を持つオブジェクト.
    /// </summary>
    [UnityEngine.SerializeField]
    private Transform iconAnchor;
    [UnityEngine.SerializeField]
    private tk2dTextMesh textMesh;
    [UnityEngine.SerializeField]
    private tk2dSprite iconSprite;
    [UnityEngine.SerializeField]
    private tk2dSprite bgSprite;
    [UnityEngine.SerializeField]
    private Animation iconAnim;
    [UnityEngine.SerializeField]
    private Animation iconSpriteAnim;

    private List<string> dressIconNames;
    private List<string> lastTimeDressIconNames;
    private int textIndex;
    private float waitSec;
    private float flashingTime;
    private IngameColorAnimController bgColor;
    private IngameColorAnimController iconColor;


    private void Awake()
    {
        dressIconNames = new List<string>();
        lastTimeDressIconNames = new List<string>();
        // Each icon stays up for one length of the flash clip, so a flashing icon finishes one
        // flash before the next icon shows.
        flashingTime = iconSpriteAnim["dress_icon_sprite_flash"].length;
        bgColor = bgSprite.gameObject.GetComponent<IngameColorAnimController>();
        iconColor = iconSprite.gameObject.GetComponent<IngameColorAnimController>();

        textIndex = 0;
    }

    private void Update()
    {
        waitSec += Time.deltaTime;
        if(waitSec >= flashingTime)
        {
            waitSec = 0;
            textIndex++;
            // With an empty list the index wraps straight back to 0, and RefleshIcon hides the
            // sprite.
            if(textIndex >= dressIconNames.Count)
            {
                textIndex = 0;
            }
            RefleshIcon();
        }
    }

    private void RefleshIcon()
    {
        // 対象のアイコンが無かったら何も表示しない
        if(textIndex < dressIconNames.Count)
        {
            var dirssIconName = dressIconNames[textIndex];

            // A name missing from the sprite collection gives -1 and hides the sprite, but the
            // flash logic below still runs.
            var spriteId = iconSprite.Collection.GetSpriteIdByName(dirssIconName, -1);

            var hasSprite = spriteId != -1;

            iconSprite.gameObject.SetActive(hasSprite);

            if(hasSprite)
            {
                iconSprite.SetSprite(spriteId);
            }
            // Icons of effects about to expire flash. For the others, the flash stops and both
            // colour controllers are reset to white.
            var isLastTime = lastTimeDressIconNames.Contains(dirssIconName);
            if(isLastTime)
            {
                iconSpriteAnim.Play();
            }
            else
            {
                bgColor.Color = Color.white;
                iconColor.Color = Color.white;
                iconSpriteAnim.Stop();
            }
        }
        else
        {
            iconSprite.gameObject.SetActive(false);
        }
    }

    private void AddDress(IngameUnitFunc.Dresser dresser)
    {
        foreach(var dress in dresser.activeDresses)
        {
            if(dress.isSilent)
            {
                continue;
            }

            var dressType = DressType.GetById(dress.dressType);

            if(dressType == null || !dressType.HasIcon)
            {
                continue;
            }

            var dressIconName = DressType.GetDressIconName(dress);

            // This check comes before the duplicate skip, so an effect that shares an icon name
            // already listed can still mark that icon to flash.
            if(IsLastTimeDress(dress))
            {
                lastTimeDressIconNames.Add(dressIconName);
            }

            if(dressIconNames.Contains(dressIconName))
            {
                continue;
            }

            dressIconNames.Add(dressIconName);
        }
    }

    private bool IsLastTimeDress(IngameUnitFunc.Dress dress)
    {
        // Only a restTime of exactly 1 counts as the last time; 0, negative values and 2 or more
        // do not.
        if(dress.restTime <= 0)
        {
            return false;
        }
        else if(dress.restTime == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 表示するアイコンを更新する.
    /// </summary>
    public void RefleshDress(IngameUnitFunc.Dresser dresser, IngameUnitFunc.Dresser groupDresser)
    {
        dressIconNames.Clear();
        lastTimeDressIconNames.Clear();
        textIndex = 0;
        AddDress(dresser);
        // Group effects are appended after the unit's own and share the same deduplicated list.
        if(groupDresser != null)
        {
            AddDress(groupDresser);
        }
        RefleshIcon();
        var unit = IngameSceneController.Instance.unitManager.GetUnit(dresser.GetOwnerStagePieceId());
        // The anchor stays hidden when no icon qualifies or the unit is not rendered.
        var isActive = dressIconNames.Count > 0 && unit.IsRender;
        iconAnchor.gameObject.SetActive(isActive);
        // Setting the clip time from Time.time ties the anchor animation's phase to the global
        // clock instead of restarting it on each refresh.
        iconAnim["dress_icon"].time = Time.time;
    }
}
