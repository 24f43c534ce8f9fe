/*
 * Highlights one global tab button. SetActive switches its color between the active and inactive
 * colors, and StartAnimation plays the button animation in the active color and bumps the label to
 * 1.2 times its scale over 0.2.
 */
using UnityEngine;

public class GlobalTabButtonController : MonoBehaviour
{
    static readonly Color32 ActiveColor = new Color32(0xFF, 0x84, 0x00, 0xFF);

    [SerializeField]
    private GameObject buttonAnimationObj;
    private UIButtonAnimationController buttonAnimation;

    [SerializeField]
    private GameObject buttonObj;
    private ColoredObjectCollection buttonColor;

    [SerializeField]
    private GameObject labelObj;
    private ScaleController labelScale;

    void Awake()
    {
        // Components are cached once here, and SetActive and StartAnimation use them without null
        // checks.
        buttonAnimation = GameObjectHelper.GetComponent<UIButtonAnimationController>(buttonAnimationObj);
        buttonColor = GameObjectHelper.GetComponent<ColoredObjectCollection>(buttonObj);
        labelScale = GameObjectHelper.GetComponent<ScaleController>(labelObj);
    }

    public void SetActive(bool bActive)
    {
        buttonColor.SetColor(bActive ? ActiveColor : new Color32 (0xF6, 0x00, 0x61, 0xFF));
    }

    public void StartAnimation()
    {
        buttonAnimation.InitColor(ActiveColor);
        buttonAnimation.StartAnimation();

        labelScale.StartBump(new Vector3(1.2f, 1.2f, 1.0f), 0.2f, null);
    }
}
