/*
 * Derives logical screen metrics from Screen.width and Screen.height against a 640x960 reference.
 * It computes a scaled screen size, the aspect ratio, a reference area stretched to the real
 * aspect, and the extra height of screens taller than the reference. Awake computes the values
 * once. In editor builds Update also recomputes them when the window size changes, raises
 * OnChangeScreenSize, and forces every tk2d camera to the scaled size.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[ExecuteInEditMode]
public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
{

  /// <summary>
  /// Only true in editor builds. Elsewhere Update returns at once and the values from Awake stay.
  /// </summary>
  public static readonly bool isWatchScreenSize = BuildFlags.UNITY_EDITOR;

  // 画面サイズ（ネイティブの画面サイズにスケーリングを掛けたもの）
  public Vector2 ScreenSize { get { return screenSize; } }
  // 基準の画面サイズ
  public Vector2 screenSizeDefault = new Vector2(640, 960);
  // ネイティブ解像度での画面サイズ.
  public Vector2 NativeScreenSize { get { return new Vector2(Screen.width, Screen.height); } }
  // 基準の画面サイズに対する、ネイティブでの画面サイズのスケーリング（基準が1.0f;ネイティブがたとえば1280*1920でいう場合は2.0f;）
  Vector2 prevScreenSize = Vector2.zero;
  public float NativeToDefaultScale { get; private set; }
  // 画面サイズのアスペクト比
  public float ScreenAspect { get { return screenSize.x / screenSize.y; } }
  // 基準のアスペクト比
  public float ScreenAspectDefault { get { return screenSizeDefault.x / screenSizeDefault.y; } }
  // 基準アスペクト比より縦長かどうか
  bool IsVerticalLong { get { return ScreenAspect < ScreenAspectDefault; } }
  // アスペクト比を基に、基準サイズより伸ばした座標
  public Vector2 ScreenPixels
  {
    get
    {
      // A taller screen keeps width 640 and stretches height: 1080x1920 (aspect 0.5625) gives
      // 640x1137.8. A wider one keeps height 960: 768x1024 (aspect 0.75) gives 720x960.
      return IsVerticalLong ?
      new Vector2(screenSizeDefault.x, screenSizeDefault.y * ScreenAspectDefault / ScreenAspect) :
      new Vector2(screenSizeDefault.x * ScreenAspect / ScreenAspectDefault, screenSizeDefault.y);
    }
  }

  Vector2 screenSize = Vector2.zero;
  float increasedHeight = 0;
  public float IncreasedHeight
  {
    get
    {
      return increasedHeight;
    }
  }

  /// <summary>
  /// Raised from Update after the sizes are recomputed.
  /// </summary>
  public Action OnChangeScreenSize;

  protected override void Awake()
  {
    base.Awake();

    CalcScreenSize();

    // Must follow CalcScreenSize, because it reads the aspect from screenSize.
    CalcIncreasedHeight();
  }

  void Update()
  {

    if (!isWatchScreenSize)
    {
      return;
    }

    var isChanged = false;
    // prevScreenSize starts at zero, so the first watched Update always recomputes and raises the
    // event.
    isChanged |= prevScreenSize.x != Screen.width || prevScreenSize.y != Screen.height;
    if (isChanged)
    {
      CalcScreenSize();
      CalcIncreasedHeight();
      prevScreenSize.x = Screen.width;
      prevScreenSize.y = Screen.height;
      if (OnChangeScreenSize != null)
      {
        OnChangeScreenSize();
      }
    }

    // Runs every watched frame, not just on change, so cameras created later also get the forced
    // resolution.
    var cameras = FindObjectsOfType<tk2dCamera>();
    foreach (var camera in cameras)
    {
      camera.forceResolutionInEditor = true;
      camera.forceResolution = screenSize;
    }
  }

  void CalcScreenSize()
  {
    var currentScreenSize = new Vector2((float)Screen.width, (float)Screen.height);
    // The scale is the larger of width/640 and height/960, never below 1. For 1080x1920,
    // max(1.6875, 2) = 2 gives screenSize 2160x3840; 320x480 gives 1. Both axes scale equally, so
    // the aspect is kept.
    NativeToDefaultScale = Mathf.Max(
        Mathf.Max(currentScreenSize.x / screenSizeDefault.x, currentScreenSize.y / screenSizeDefault.y), 1.0f);
    screenSize = currentScreenSize * NativeToDefaultScale;
  }

  /// <summary>
  /// For 1080x1920, 640/0.5625 − 640/0.6667 = 1137.8 − 960 = 177.8, equal to ScreenPixels.y − 960.
  /// Screens no taller than the reference give 0.
  /// </summary>
  void CalcIncreasedHeight()
  {
    if (!IsVerticalLong)
    {
      increasedHeight = 0f;
      return;
    }

    var currentAspect = ScreenAspect;
    var defaultAspect = ScreenAspectDefault;
    var screenSizeDefault = this.screenSizeDefault;
    var currentScreenHeight = screenSizeDefault.x / currentAspect;
    var defaultScreenHeight = screenSizeDefault.x / defaultAspect;

    increasedHeight = currentScreenHeight - defaultScreenHeight;
  }

}
