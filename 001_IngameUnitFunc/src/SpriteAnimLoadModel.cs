/*
 * Turns JSON clip definitions into tk2d sprite animation clips. LoadClips finds the sprite
 * collection named after the animation and the text asset "clips/<name>_clips". It parses that
 * text with LitJson into SpriteAnimLoadModel, and CreateClips builds one clip per entry, resolving
 * each frame by sprite name against the collection. A missing collection yields an empty
 * dictionary rather than clips. DestroyClip detaches a clip's frames from their collection and
 * empties it.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary> JSONから読み込んだ生データのモデル </summary>
public class SpriteAnimLoadModel
{
    /// <summary>
    /// JsonMapper fills these fields by name, so they must match the keys in the clip JSON.
    /// </summary>
    public class SpriteAnimClip
    {
        public string name;
        public int fps;
        public string wrapMode;
        public string[] frames;
    }

    public SpriteAnimClip[] clips;

    #region clips_json

    /// <summary>wrap_modeの文字列からenumに変換する</summary>
    public static tk2dSpriteAnimationClip.WrapMode GetWrapMode(string str)
    {
        switch (str)
        {
            case "Once": return tk2dSpriteAnimationClip.WrapMode.Once;
            case "Loop": return tk2dSpriteAnimationClip.WrapMode.Loop;
            case "Single": return tk2dSpriteAnimationClip.WrapMode.Single;
        }

        // Any other string, including null, falls back to Loop.
        return tk2dSpriteAnimationClip.WrapMode.Loop;
    }

    public static SpriteAnimLoadModel GetLoadModel(TextAsset json)
    {
        var clipJson = JsonMapper.ToObject<SpriteAnimLoadModel>(json.text);
        return clipJson;
    }

    public static IDictionary<string, tk2dSpriteAnimationClip> CreateClips(SpriteAnimLoadModel loadModel, tk2dSpriteCollectionData scd)
    {
        var animationClips = new Dictionary<string, tk2dSpriteAnimationClip>();

        foreach (var clipSource in loadModel.clips)
        {
            var clip = new tk2dSpriteAnimationClip();
            clip.name = clipSource.name;
            clip.fps = clipSource.fps;
            clip.wrapMode = GetWrapMode(clipSource.wrapMode);

            var frames = new List<tk2dSpriteAnimationFrame>();

            foreach (var frameName in clipSource.frames)
            {
                var f = new tk2dSpriteAnimationFrame();
                f.spriteCollection = scd;
                // Every frame points at the same collection, and its sprite id comes from looking
                // up the frame name in it.
                f.spriteId = scd.GetSpriteIdByName(frameName);
                frames.Add(f);
            }

            clip.frames = frames.ToArray();

            // Clips are keyed by name, so each name is expected only once in a JSON.
            animationClips.AddWithAssertUnique(clip.name, clip);
        }

        return animationClips;
    }

    /// <summary> アニメクリップ毎のファイルを解決する </summary>
    public static IDictionary<string, tk2dSpriteAnimationClip> LoadClips(string animName)
    {
        tk2dSpriteCollectionData scd = ResourceHelper.LoadLocalSpriteCollectionData(animName + "_SpriteCollection");
        // With no sprite collection, an empty dictionary is returned before the clip text is
        // loaded.
        if (scd == null)
        {
            return new Dictionary<string, tk2dSpriteAnimationClip>();
        }

        var loadModel = GetLoadModel(
              ResourceHelper.LoadTextAsset(string.Format("clips/{0}_clips", animName))
          );

        var animationClips = CreateClips(loadModel, scd);
        return animationClips;
    }


    /// <summary>
    /// TextAssetからtk2dSpriteAnimationClipを生成する
    /// </summary>
    public static IDictionary<string, tk2dSpriteAnimationClip> CreateClips(TextAsset clipJson, tk2dSpriteCollectionData scd)
    {
        // Same empty result as LoadClips when the collection is null, for callers that already
        // hold the JSON and the collection.
        if (scd == null)
        {
            return new Dictionary<string, tk2dSpriteAnimationClip>();
        }

        var loadModel = GetLoadModel(clipJson);
        var animationClips = CreateClips(loadModel, scd);
        return animationClips;
    }

    public static void DestroyClip(tk2dSpriteAnimationClip clip)
    {
        if (clip == null)
        {
            // A null clip is ignored.
            return;
        }

        // Clears each frame's collection and event references, then swaps in the shared empty
        // frame array.
        foreach (var frame in clip.frames)
        {
            frame.spriteCollection = null;
            frame.eventInfo = null;
        }
        clip.frames = EmptyCollections<tk2dSpriteAnimationFrame>.Array;
    }
    #endregion

}
