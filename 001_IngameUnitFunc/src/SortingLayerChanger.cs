/*
 * Applies a sorting layer and order to this object and every child, inactive ones included.
 * changeMode chooses what is changed: Default does both, SortingOrderOnly sets only the layer
 * name, and OrderInLayerOnly sets only the order on tk2d sprites, tk2d text meshes and
 * TextMeshControllers.
 */
using UnityEngine;

// レイヤーやソート順の呼び出し用 
public class SortingLayerChanger : MonoBehaviour {
    public enum ChangeMode {
        Default,
        SortingOrderOnly,
        OrderInLayerOnly,
    }
    [SerializeField]
    private ChangeMode changeMode;

    public void ChangeSoringLayer(string sortingLayerName, int orderInLayer) {
        if (changeMode != ChangeMode.OrderInLayerOnly) {
            gameObject.SetSortingLayerRecursively(sortingLayerName);
        }
        if (changeMode != ChangeMode.SortingOrderOnly) {
            // Passing true also collects components on inactive children.
            var baseSprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
            foreach (var baseSprite in baseSprites) {
                baseSprite.SortingOrder = orderInLayer;
            }
            var textMeshes = gameObject.GetComponentsInChildren<tk2dTextMesh>(true);
            foreach (var textMesh in textMeshes) {
                textMesh.SortingOrder = orderInLayer;
            }
            var forClips = gameObject.GetComponentsInChildren<TextMeshController>(true);
            foreach (var forClip in forClips) {
                forClip.SortingOrder = orderInLayer;
            }
        }
    }
}
