/*
 * Tints every sprite listed in colorTargets with the colour of a unit master's elemId and exposes
 * the close button object.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitStatusBaseController : MonoBehaviour
{
    [SerializeField]
    private GameObject closeButton;
    public GameObject CloseButton { get { return this.closeButton; } }

    [SerializeField]
    private GameObject[] colorTargets;
    private List<tk2dSlicedSprite> colorSprites;

    public void Setup(UnitMasterModel masterModel)
    {
        // Sprites are looked up on the first Setup only. Later calls reuse the list and ignore any
        // later change to colorTargets.
        if (colorSprites == null)
        {
            colorSprites = new List<tk2dSlicedSprite>();
            foreach (var colorTarget in colorTargets)
            {
                colorSprites.Add(GameObjectHelper.GetComponent<tk2dSlicedSprite>(colorTarget));
            }
        }

        foreach (var colorSprite in colorSprites)
        {
            colorSprite.color = Constants.ElementColors.toColor(masterModel.elemId);
        }
    }
}
