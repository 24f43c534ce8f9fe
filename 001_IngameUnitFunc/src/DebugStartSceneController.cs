/*
 * Builds a debug-only start screen on top of DebugManager. OnShow leaves for the title scene
 * unless BuildFlags.DEBUG is set; otherwise it caches a sorted host list and a build-info text
 * block, then registers two draw callbacks as pages. DrawDebugMenu is an immediate-mode GUILayout
 * page that is redrawn on every GUI pass, so each button branch runs once per click and the page
 * rebuilds its text each time. DrawDebugWWWMenu returns a closure whose captured locals keep a
 * test request's state between passes, and SetLastCommand numbers each action shown at the top of
 * the menu.
 */
using UnityEngine;
using UniRx;
using static Constants;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// デバッグモードでのスタート画面.
/// </summary>
public class DebugStartSceneController : SceneController {
  private string info = string.Empty;
  private string lastCommand = string.Empty;
  private int commandCount = 0;
  private string[] cursorMarkPatterns = new[] { ">", "<" };
  private List<HostMasterModel> hosts;

  public override void OnShow() {
    base.OnShow();

    // デバッグモード以外は起動できない
    if (!BuildFlags.DEBUG) {
      SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Scene.Title);
      return;
    }

    // The hosts are copied into a list and sorted ascending by id once, so the host buttons keep a
    // fixed order on every redraw whatever order the master collection yields.
    this.hosts = new List<HostMasterModel>();
    this.hosts.AddRange(SingletonMonoBehaviour<MasterManager>.Instance.HostMasters.Values);
    this.hosts.Sort((a, b) => {
      return a.id - b.id;
    });

    var sb = new StringBuilder();
    var buildInfo = SingletonMonoBehaviour<MasterManager>.Instance.BuildInfo;
    sb.AppendLine("Build Tag: " + buildInfo.buildTag);
    sb.AppendLine("Commit Hash: " + buildInfo.gitCommitHash);
    sb.AppendLine("Commit Count: " + buildInfo.gitCommitCount);
    // Only the first 8 characters of the UUID are shown.
    sb.AppendLine("UUID: " + SingletonMonoBehaviour<SaveManager>.Instance.GetUuid().Substring(0, 8));
    this.info = sb.ToString();

    SingletonMonoBehaviour<DebugManager>.Instance.IsRender = true;
    SingletonMonoBehaviour<DebugManager>.Instance.SetDebugMenuRectByRate(new Rect(0.1f, 0.1f, 0.8f, 0.8f));
    // Both pages are registered against this.gameObject. The second page receives the closure
    // built once by DrawDebugWWWMenu rather than a method group, so its captured state lives as
    // long as the page.
    SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(this.gameObject, DrawDebugMenu);
    SingletonMonoBehaviour<DebugManager>.Instance.AddPage(this.gameObject, DrawDebugWWWMenu());
  }

  public override void OnHide(System.Action onHideComplete) {
    base.OnHide(onHideComplete);
  }

  /// <summary>
  /// Reads the first 2048 bytes of the calling assembly's file. The Int32 at byte 60 gives a header
  /// offset i, and the Int32 at i + 8 is taken as seconds since the Unix epoch.
  /// </summary>
  public static System.DateTime RetrieveLinkerTimestamp() {
    var secondsSince1970 = 0;
    try {
      var filePath = Assembly.GetCallingAssembly().Location;
      const int PeHeaderOffset = 60;
      const int LinkerTimestampOffset = 8;
      var b = new byte[2048];
      Stream s = null;
      try {
        s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        s.Read(b, 0, 2048);
      } finally {
        if (s != null) {
          s.Close();
        }
      }
      var i = System.BitConverter.ToInt32(b, PeHeaderOffset);
      secondsSince1970 = System.BitConverter.ToInt32(b, i + LinkerTimestampOffset);
    } catch (System.Exception) {
    }
    // Any failure above leaves the seconds at 0, so the result is the Unix epoch converted to
    // local time. Failures include a missing file, an unreadable stream, or an offset too close to
    // the end of the 2048-byte buffer, which makes ToInt32 throw.
    var dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
    dt = dt.AddSeconds(secondsSince1970);
    dt = dt.ToLocalTime();
    return dt;
  }

  private string GetCursorMark(bool isSelected) {
    if (!isSelected) {
      return " ";
    }
    // The mark alternates every 6 frames: frames 0–5 give index 0 (">"), frames 6–11 give index 1
    // ("<"), and then it repeats.
    var patternIndex = (Time.frameCount / 6) % this.cursorMarkPatterns.Length;
    return this.cursorMarkPatterns[patternIndex];
  }

  private void DrawDebugMenu() {
    GUILayout.Label("---- DARK");

    if (GUILayout.Button("\nGAME START\n")) {
      SingletonMonoBehaviour<DebugManager>.Instance.IsRender = false;
      SingletonMonoBehaviour<GameRuleManager>.Instance.OnDebugStart();
      // Finally starts the Title scene whether the load completes or errors, and Subscribe is what
      // starts the stream.
      SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed()
                                             .Finally(() => {
                                                        SingletonMonoBehaviour<SceneManager>.Instance.StartScene(
                                                            Scene.Title);
                                                      })
                                             .Subscribe();
    }

    GUILayout.Label("----");

    var sb = new StringBuilder();

    if (!string.IsNullOrEmpty(this.lastCommand)) {
      sb.AppendLine("Last Command: " + this.lastCommand);
      sb.AppendLine();
    }
    sb.AppendLine(this.info);

    var hostModel = WWWHelper.GetHostModel();
    sb.AppendLine("Host Key: " + hostModel.keyStr);
    sb.AppendLine("Host Note: " + hostModel.note);
    GUILayout.Label(sb.ToString());

    GUILayout.Label("---- Hosts");
    foreach (var host in this.hosts) {
      // The mark animates only on the host whose keyStr equals DebugManager.HostKey. Clicking a
      // button sets that key, and the mark moves on the next redraw.
      var cursor = GetCursorMark(host.keyStr == SingletonMonoBehaviour<DebugManager>.Instance.HostKey);
      if (GUILayout.Button(cursor + " " + host.keyStr + " - " + host.note)) {
        SingletonMonoBehaviour<DebugManager>.Instance.HostKey = host.keyStr;
      }
    }
    GUILayout.Label("Custom Host");
    var customHost = SingletonMonoBehaviour<DebugManager>.Instance.CustomHost;
    GUILayoutHelper.StringChanger("url", ref customHost.url);
    GUILayoutHelper.StringChanger("abUrl", ref customHost.abUrl);
    GUILayoutHelper.StringChanger("infoUrl", ref customHost.infoUrl);
    GUILayout.Label("----");

    if (GUILayout.Button("Clear Local GeneralSaveData")) {
      SingletonMonoBehaviour<GameRuleManager>.Instance.ClearSaveData();
      this.SetLastCommand("Clear Local GeneralSaveData");
    }
    if (GUILayout.Button("Clear Local SystemSaveData")) {
      SingletonMonoBehaviour<SaveManager>.Instance.RemoveSystemSaveDataForDebug();
      this.SetLastCommand("Clear Local SystemSaveData");
    }

    if (GUILayout.Button("Clear Cached Asset Bundle")) {
      // CleanCache's bool result is appended to the command text so that the outcome shows at the
      // top of the page.
      var result = Caching.CleanCache();
      AssetBundleHelper.ClearAssetsCache();
      this.SetLastCommand("Clear Chached Asset Bundle:" + result);
    }
    var cachingInfo = new StringBuilder();
    // Integer division truncates, so 1,572,864 bytes shows as 1 MB.
    cachingInfo.AppendLine("MaximumAvailableDiskSpace: " + (Caching.maximumAvailableDiskSpace / 1024 / 1024) + " MB");
    cachingInfo.AppendLine("SpaceFree: " + (Caching.spaceFree / 1024 / 1024) + " MB");
    cachingInfo.AppendLine("SpaceOccupied: " + (Caching.spaceOccupied / 1024 / 1024) + " MB");
    GUILayout.Label(cachingInfo.ToString());
  }

  private System.Action DrawDebugWWWMenu() {
    var debugUrl = string.Empty;
    WWW debugWWW = null;
    var debugWWWResult = string.Empty;
    var exText = AssetBundleHelper.GetCachePath("asset_bundle.json") + "\n";

    // These captured locals persist across calls of the returned action, which is how the request
    // and its result survive between GUI passes.
    return () => {
      GUILayout.Label("---- WWW");
      GUILayoutHelper.TextChanger("Debug URL", ref debugUrl);
      if (GUILayout.Button("Start WWW")) {
        // Pressing Start again disposes any request still running before the new one replaces it.
        if (debugWWW != null) {
          debugWWW.Dispose();
          debugWWW = null;
        }
        debugWWW = new WWW(debugUrl);
      }

      // This is polled on each pass. Once the request is done, only the URL and error text are
      // kept and the request is disposed, so each request records its result once.
      if (debugWWW != null && debugWWW.isDone) {
        debugWWWResult = string.Format("url:{0}\nerror:{1}", debugUrl, debugWWW.error);
        debugWWW.Dispose();
        debugWWW = null;
      }

      GUILayout.Label("WWW Result:");
      GUILayout.TextArea(debugWWWResult);

      GUILayout.Label("Example Path:");
      GUILayout.TextArea(exText);
    };
  }

  private void SetLastCommand(string name) {
    // The counter is never reset, so the third action reads like "3: Clear Local SystemSaveData".
    this.commandCount += 1;
    this.lastCommand = this.commandCount + ": " + name;
  }
}
