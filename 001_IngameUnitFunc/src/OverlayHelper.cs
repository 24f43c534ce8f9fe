/*
 * Forwards drag and loading overlay requests to the OverlayManager singleton, and ShowDrag also
 * binds the new drag overlay to the dragged UI item.
 */
using UnityEngine;

public static class OverlayHelper
{
  public static void ShowDrag(tk2dUIItem uiItem)
  {
    DragOverlayController overlayController = OverlayManager.Instance.ShowDrag();
    overlayController.Setup(uiItem);
  }

  public static void HideDrag()
  {
    OverlayManager.Instance.HideDrag();
  }

  public static bool IsDragging()
  {
    return OverlayManager.Instance.Exists(OverlayManager.OverlayType.DragModel);
  }

  public static void HideLoading()
  {
    OverlayManager.Instance.HideLoading();
  }
}
