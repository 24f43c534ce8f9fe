/*
 * Like IngameInputControllerA, shows an arrow that turns toward the smoothed eight-way drag
 * direction. It also places the arrow at the touch start position and steps its sprite toward the
 * touch wrapper's powerIndex, one frame every fourth fixed step.
 */
using UnityEngine;

public class IngameInputControllerB : MonoBehaviour
{
    [SerializeField]
    GameObject anchorObj;
    tk2dSprite anchor;
    [SerializeField]
    IngameTouchScreenWrapper ingameTouch;
    bool isPressed;
    readonly string[] spriteNames = new string[]
    {
        "cont_04_05",
        "cont_04_02",
        "cont_04_03",
        "cont_04_04",
    };
    int spriteIndex;
    int fc;
    Vector2 curDir;

    void Awake()
    {
        this.isPressed = false;
        this.anchor = GameObjectHelper.GetComponent<tk2dSprite>(this.anchorObj);
        this.fc = 0;
        this.curDir = UnityEngine.Vector2.up;
        this.anchor.gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        this.fc++;
        if (this.isPressed != this.ingameTouch.touchScreen.isPressed)
        {
            this.isPressed = this.ingameTouch.touchScreen.isPressed;
            this.anchor.gameObject.SetActive(this.isPressed);
        }

        // Stays 0 while released, so the sprite steps back down to the first frame while the
        // anchor is hidden.
        int targetSpriteIndex = 0;
        if (this.isPressed)
        {
            var startPos = this.ingameTouch.forUI.StartPos;
            var endPos = this.ingameTouch.forUI.EndPos;
            var dir = IngameDir8.Normalize8Dir(this.ingameTouch.touchScreen.DeltaPos).normalized;
            if (dir == Vector3.zero)
            {
                dir = UnityEngine.Vector2.up;
            }
            this.curDir = Vector2.Lerp(this.curDir, dir, 1f / 4f);
            var q = Quaternion.Euler(0, 0, Quaternion.LookRotation(-new Vector3(this.curDir.x, 0, this.curDir.y)).eulerAngles.y * -1);

            this.anchor.transform.localPosition = startPos;
            this.anchor.transform.localRotation = q;
            targetSpriteIndex = this.ingameTouch.powerIndex;
        }

        // Keeps the index within the four sprite names, 0 to 3.
        targetSpriteIndex = Mathf.Clamp(targetSpriteIndex, 0, this.spriteNames.Length - 1);
        // Runs on every fourth fixed step only. Example: going from frame 0 to target 3 advances
        // at fc 4, 8 and 12, which takes three updates.
        if ((fc & 0x3) == 0)
        {
            int dif = (targetSpriteIndex - this.spriteIndex);
            if (dif != 0)
            {
                // Moves by one frame per update toward the target, never jumping directly to it.
                this.spriteIndex += (int)Mathf.Sign(dif);
            }
            this.anchor.SetSprite(this.spriteNames[spriteIndex]);
        }
    }
}
