/*
 * Helpers for tk2d components. They attach a UI item control wired to its tk2dUIItem, set sprite
 * colours, text and sorting order, and unload textures of sprite collections used under a
 * transform. The text and colour setters call Commit after each assignment so the change is
 * applied at once.
 */
using System.Collections.Generic;
using UnityEngine;

public static class tk2dHelper
{
    // enable以前に呼ぶと死ぬ
    public static T AddUIBaseItemControl<T>(GameObject go) where T : tk2dUIBaseItemControl
    {
        var uiItem = GameObjectHelper.GetOrAddComponent<tk2dUIItem>(go);
        var ctrl = go.AddComponent<T>();

        // On an active object, AddComponent already ran the control's OnEnable without uiItem.
        // Flipping enabled off and on makes Unity run OnDisable and OnEnable again, this time with
        // uiItem assigned.
        ctrl.enabled = false;
        ctrl.uiItem = uiItem;
        ctrl.enabled = true;
        return ctrl;
    }

    public static void SetSpriteEnableColor(tk2dBaseSprite sprite, bool enable)
    {
        if (enable)
        {
            sprite.color = Color.white;
        }
        else
        {
            // Disabled sprites are tinted half grey at full alpha; enabled ones return to white.
            sprite.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public static void SetText(this tk2dTextMesh self, string text)
    {
        self.text = text;
        self.Commit();
    }

    public static void SetColor(this tk2dTextMesh self, Color color)
    {
        self.color = color;
        self.Commit();
    }

    public static void SetSortingOrderRecursively(GameObject obj, int sortingOrder)
    {
        // Passing true includes inactive children, so hidden sprites get the order too.
        var sprites = obj.GetComponentsInChildren<tk2dBaseSprite>(true);
        foreach (var sprite in sprites)
        {
            sprite.SortingOrder = sortingOrder;
        }
    }

    public static void SetSpriteEmpty(this tk2dBaseSprite self)
    {
        var sd = ResourceHelper.LoadCommonSpriteCollectionData();
        // Without the common collection, the sprite is left unchanged.
        if (sd != null)
        {
            self.SetSprite(sd, "_empty");
        }
    }

    private static string[] UnloadIgnoreScds = new string []{"common_SpriteCollection", "unit_thumbnail_SpriteCollection"};
    public static void UnloadTextures(Transform tr)
    {
        var scdList = new List<tk2dSpriteCollectionData>();
        tr.ForEachChildren(obj =>
        {
            var sprite = obj.GetComponent<tk2dBaseSprite>();
            tk2dSpriteCollectionData scd = null;
            if (sprite != null)
            {
                scd = sprite.Collection;
            }
            if (scd != null)
            {
                scdList.AddIfUnexists(scd);
            }
        });

        // Collections are first gathered, each once, then unloaded, except those named in
        // UnloadIgnoreScds, which stay loaded.
        for (int i = 0; i < scdList.Count; i++)
        {
            var scd = scdList[i];
            if (UnloadIgnoreScds.Contains(scd.name))
            {
                continue;
            }
            scd.UnloadTextures();
        }

        scdList.Clear();
    }
}
