/*
 * Runs an in-game IMGUI debug menu as a singleton and holds the server host key, uuid and platform
 * settings. Pages are registered as owner GameObject plus draw delegate. They are shown one at a
 * time with wrap-around navigation and dropped once their owner is destroyed. Update opens the
 * menu on a half-second hold in a screen corner or on the D key, and keeps an input-blocker
 * collider matched to the menu rectangle. OnGUI scales all drawing from the default screen size to
 * the real screen, and can also draw a memory usage bar.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DebugManager : SingletonMonoBehaviour<DebugManager> {
	/// <summary>
	/// デバッグゲージのスケールの扱い方（検証用）
	/// A: 画面サイズをデフォルトピクセルに固定して拡大縮小（デフォルトのスケール調整より上げても、戻してもサイズが変わらない）
	/// B: unity標準のパネルスケール調整
	/// </summary>
	private const DebugMenuScaleType scaleType = DebugMenuScaleType.A;

	/// <summary>
	/// Being static, this outlives the component; Awake copies it into hostKey when it is
	/// non-empty, overriding the Inspector value.
	/// </summary>
	public static string RebootHostKey;

	#region Inspectorでセットするパラメタ

	[SerializeField]
	bool isDebug;
	/// <summary>
	/// サーバーAPIにアクセスする際に使用する識別キー
	/// </summary>
	[SerializeField]
	string hostKey = "stable";

	/// <summary>
	/// uuidを指示していれば、優先的にそのuuidが使用される
	/// 本番用デバッグメニューでuuidを切り替える際に併用する
	/// 通常はUdidProviderで問題ない
	/// </summary>
	[SerializeField]
	string uuid = string.Empty;

	[SerializeField]
	GameObject debugRoot;
	[SerializeField]
	GameObject viewRoot;

	[SerializeField]
	GameObject inputBlockerObj;

	[SerializeField]
	public HostModel CustomHost = new HostModel() {
		hostType = "custom",
		url = "http://localhost:9000/",
		abUrl = "http://dev-assets.example/ab/",
		infoUrl = "http://dev-info.example/info/",
	};

	[SerializeField]
	Types.PlatformType platformType = Types.PlatformType.Undef;

	#endregion

	public bool IsDebug { get { return isDebug; } set { isDebug = value; } }
	/// <summary>
	/// サーバーAPIにアクセスする際に使用する識別キー
	/// </summary>
	public string HostKey { get { return hostKey; } set { hostKey = value; } }
	public string Uuid { get { return uuid; } }
	public Types.PlatformType PlatformType { get { return platformType; } }

	public Rect debugMenuRect;
	public Vector2 guiSize;
	public Vector2 guiScale;
	/// <summary>
	/// Awake replaces Inspector state: isDebug comes from the build flags, the menu starts closed,
	/// and the page list is created here. AddPage therefore cannot run before Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.guiScale = Vector2.one;
		this.isDebug = !BuildFlags.RELEASE;
		this.IsRender = false;
		this.isRenderMemInfo = BuildFlags.DEBUG && BuildFlags.UNITY_EDITOR;
		this.debugMenuRect = new Rect(0f, 0f, 200f, 200f);
		this.pages = new List<DebugMenuPage>();
		this.pageIndex = 0;

		if (string.IsNullOrEmpty(RebootHostKey) == false) {
			this.hostKey = RebootHostKey;
		}

		// The memory overlay delegate is built once so its StringBuilder is reused every frame.
		this.drawMemInfo = this.DrawMemInfo();
	}

	Vector2 scrollPos;
	List<DebugMenuPage> pages;
	int pageIndex;
	public void SetPageIndex(int index)
	{
		// Keeps the index inside the list, e.g. 7 with three pages gives 2.
		this.pageIndex = Mathf.Clamp(index, 0, this.pages.Count - 1);
	}
	/// <summary>
	/// Release builds store nothing and return 0. Otherwise destroyed-owner pages are pruned first,
	/// so the returned index matches the list as it now stands.
	/// </summary>
	public int AddPage(DebugMenuPage page)
	{
		if (BuildFlags.RELEASE)
		{
			return 0;
		}
		this.RefleshPages();
		this.pages.Add(page);
		this.lastAddPageIndex = this.pages.Count - 1;
		return this.lastAddPageIndex;
	}
	public int AddPage(GameObject pageOwner, string label, Action pageContent)
	{
		var model = new DebugMenuPage();
		model.lable = label;
		model.owner = pageOwner;
		model.content = pageContent;
		return this.AddPage(model);
	}
	/// <summary>
	/// An empty label means no "----" header line is drawn above the page.
	/// </summary>
	public int AddPage(GameObject pageOwner, Action pageContent)
	{
		return this.AddPage(pageOwner, string.Empty, pageContent);
	}
	public void SelectLastAddPage()
	{
		this.SetPageIndex(this.lastAddPageIndex);
	}
	public int AddPageWithSelect(GameObject pageOwner, Action pageContent)
	{
		this.AddPage(pageOwner, pageContent);
		this.SelectLastAddPage();
		return this.lastAddPageIndex;
	}
	/// <summary>
	/// Walks backwards so RemoveAt never shifts an index still to be visited. ReferenceEquals
	/// compares references directly, bypassing Unity's overloaded equality.
	/// </summary>
	public void RemovePages(GameObject pageOwner) {
		for (int i = this.pages.Count - 1; 0 <= i; --i) {
			if (object.ReferenceEquals(this.pages[i].owner, pageOwner)) {
				this.RemovePage(i);
			}
		}

		this.pageIndex = 0;
	}
	public void RemovePages()
	{
		for (int i = this.pages.Count - 1; 0 <= i; --i)
		{
			this.RemovePage(i);
		}
		this.pageIndex = 0;
	}
	/// <summary>
	/// Clearing owner and content stops the removed page object from keeping the owner or its
	/// closure alive.
	/// </summary>
	public void RemovePage(int index)
	{
		var page = this.pages[index];
		page.owner = null;
		page.content = null;
		this.pages.RemoveAt(index);
		// Shifts the selection to keep pointing at the same page: with current 2, removing 1 gives
		// 1, which is the old page 2. Removing the current page selects the one before it.
		if (index <= this.pageIndex)
		{
			--this.pageIndex;
		}
		if (this.pageIndex < 0)
		{
			this.pageIndex = 0;
		}
	}
	/// <summary>
	/// Unity's == treats destroyed objects as null, so pages whose owner was destroyed are removed.
	/// This runs before every add and every menu draw.
	/// </summary>
	private void RefleshPages()
	{
		for (int i = this.pages.Count - 1; 0 <= i; --i)
		{
			var page = this.pages[i];
			if (page.owner == null)
			{
				this.RemovePage(i);
			}
		}
	}
	
	bool isRender;
	/// <summary>
	/// In release builds the setter always stores false, so neither the corner hold nor the D key
	/// can open the menu.
	/// </summary>
	public bool IsRender {
		get { return this.isRender; }
		set {
			if (BuildFlags.RELEASE) {
				this.isRender = false;
			} else {
				this.isRender = value;
			}
		}
	}

	bool isRenderMemInfo;
	/// <summary>
	/// Seconds of hold still needed before the menu opens.
	/// </summary>
	float touchTime;

	#region GUI描画用変数

	GUISkin guiSkin;

	#endregion

	#region デバッグ情報
	
	public string lastWWWDebugMsg;
	public string lastUrl;
	public float urlProgress;
	public int lastAddPageIndex;

	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		this.SetupGuiStyle();

		// Built-in pages are owned by this GameObject, so they last as long as the manager does.
		SingletonMonoBehaviour<DebugManager>.Instance.AddPage(this.gameObject, "General Info", () => {
			var builder = new StringBuilder();
			var info = SingletonMonoBehaviour<MasterManager>.Instance.BuildInfo;
			builder.AppendLine("Build Tag: " + info.buildTag);
			builder.AppendLine("Commit Hash: " + info.gitCommitHash);
			builder.AppendLine("Commit Count: " + info.gitCommitCount);
			builder.AppendLine("Server Time: " + DateTimeFormatHelper.ToYMDHMS(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst));

			// WWWMaagerから、割り当てられたHostModelを取得できていたら優先計算される
			var host = SingletonMonoBehaviour<WWWManager>.Instance.Host;
			// When WWWManager has no Host assigned, only the configured host key is shown.
			if (host != null) {
				builder.AppendLine("hostType: " + host.hostType);
				builder.AppendLine("url: " + host.url);
				builder.AppendLine("abUrl: " + host.abUrl);
			} else {
				builder.AppendLine("hostType: " + this.HostKey);
			}

			GUILayout.Label(builder.ToString());
		});

		// DrawDebugMenu_General runs once here; the closure it returns keeps its captured values
		// across frames.
		SingletonMonoBehaviour<DebugManager>.Instance.AddPage(this.gameObject, "General", this.DrawDebugMenu_General());

		SingletonMonoBehaviour<DebugManager>.Instance.AddPage(this.gameObject, "WWW", () => {
			var builder = new StringBuilder();
			builder.AppendLine("lastUrl: " + lastUrl);
			builder.AppendLine("progress:" + SingletonMonoBehaviour<DebugManager>.Instance.urlProgress);
			GUILayout.Label(builder.ToString());
			GUILayout.Label("lastDebugMsg");
			GUILayout.TextArea("" + SingletonMonoBehaviour<DebugManager>.Instance.lastWWWDebugMsg);
			var rule = SubInstanceOf<GameRuleManager, ConfigModel>.Instance;
			GUILayoutHelper.IntChanger("Timeout Emulation", ref rule.isEnableTimeoutEmulation, 1, 0, 2);
			GUILayoutHelper.IntChanger("Next Timeout", ref rule.nextTimeout, 1, 0, 99);
			GUILayoutHelper.BoolChanger("Skip Finish Request", ref rule.isSkipFinishRequest);
			GUILayoutHelper.IntChanger("Timeout Sec", ref SingletonMonoBehaviour<WWWManager>.Instance.ConnectTimeoutSec, 5, 0, 100);
			GUILayoutHelper.IntChanger("Connect Retry Cnt", ref SingletonMonoBehaviour<WWWManager>.Instance.ConnectRetryCnt, 1, 0, 10);
		});

		// Owned by InputManager's GameObject, this page is hidden while that object is inactive
		// and pruned once it is destroyed.
		SingletonMonoBehaviour<DebugManager>.Instance.AddPage(
			SingletonMonoBehaviour<InputManager>.Instance.gameObject,
			"Input",
			SingletonMonoBehaviour<InputManager>.Instance.DrawDebugMenu()
			);

		SingletonMonoBehaviour<DebugManager>.Instance.AddPage(
			SingletonMonoBehaviour<PurchaseManager>.Instance.gameObject,
			"Purchase",
			SingletonMonoBehaviour<PurchaseManager>.Instance.DrawDebugMenu()
			);

	}

	/// <summary>
	/// The editor loads the mouse skin and devices load the touch skin. Every style in the skin is
	/// then forced to 18pt bold on the loaded asset.
	/// </summary>
	private void SetupGuiStyle()
	{
		if (BuildFlags.UNITY_EDITOR) {
			this.guiSkin = Resources.Load<GUISkin>("Debug/for_mouse");
		} else {
			this.guiSkin = Resources.Load<GUISkin>("Debug/for_touch");
		}

		foreach (var obj in this.guiSkin)
		{
			var guiStyle = (GUIStyle)obj;
			guiStyle.fontSize = 18;
			guiStyle.fontStyle = FontStyle.Bold;
		}
	}

	private Action drawMemInfo;
	/// <summary>
	/// The builder is cleared and refilled each call, so no new builder is allocated per frame.
	/// Integer division truncates: 157286400 bytes shows as 150MB.
	/// </summary>
	private Action DrawMemInfo()
	{
		var sb = new StringBuilder();
		return () => {
			var size = SingletonMonoBehaviour<ScreenManager>.Instance.screenSizeDefault;
			sb.Remove(0, sb.Length);
			var totalAllocMemory = UnityEngine.Profiler.GetTotalAllocatedMemory();
			var totalReservedMemory = UnityEngine.Profiler.GetTotalReservedMemory();
			var monoUsedSize = UnityEngine.Profiler.GetMonoUsedSize();
			var monoHeapSize = UnityEngine.Profiler.GetMonoHeapSize();
			var oneM = 1048576;

			sb.Append("TOTAL: ").Append(totalAllocMemory / oneM).Append(" / ")
								.Append(totalReservedMemory / oneM).Append("MB")
								.Append(", ");
			sb.Append("MONO: ").Append(monoUsedSize / oneM).Append(" / ")
							   .Append(monoHeapSize / oneM).Append("MB");

			// The label's coordinates are in default-screen units, and GUI.matrix scales them in
			// OnGUI, so the bar sits along the bottom edge.
			GUI.Label(new Rect(4, size.y - 28, size.x - 4, 28), sb.ToString(), "box");
		};
	}

	/// <summary>
	/// duid and the storage sizes are fetched only when their button is pressed. Until then they
	/// show empty or 0.
	/// </summary>
	private Action DrawDebugMenu_General()
	{
		string duid = string.Empty;
		float storageAvailableSize = 0;
		float storageTotalSize = 0;
		return () => {
			GUILayoutHelper.BoolChanger("Memory Info", ref this.isRenderMemInfo);
			if (GUILayout.Button("Show Reboot Dialog")) {
				SingletonMonoBehaviour<DialogManager>.Instance.ShowRebootDialog("debug reboot", "reboot", null, () => { });
			}
			if (GUILayout.Button("Unload UnusedAssets")) {
				UnityEngine.Resources.UnloadUnusedAssets();
			}
			if (GUILayout.Button("GC.Collect")) {
				GC.Collect();
			}
			if (GUILayout.Button("DUID: " + duid)) {
				duid = PlatformHelper.GetDuid();
			}

			GUILayout.Label("AssetCachePath: " + PlatformHelper.AssetsCachePath);

			if (GUILayout.Button("StorageAvailable: " + storageAvailableSize + "MB")) {
				storageAvailableSize = (PlatformHelper.GetAssetsCacheStorageBytes() / 1048576f);
			}

			if (GUILayout.Button("StorageTotal: " + storageTotalSize + "MB")) {
				storageTotalSize = (PlatformHelper.GetTotalStorageBytes() / 1048576f);
			}

			// 104857600 bytes is 100 MB.
			GUILayoutHelper.LongChanger("StoragePaddingSize", ref SingletonMonoBehaviour<GameRuleManager>.Instance.storagePaddingSize, 104857600L, 0L, 104857600000L, GUILayoutHelper.MBFormatter);
		};
	}

	private void Update()
	{
		if (this.IsRender == false) {
			// The rectangle covers the right and top 20% of the screen. Input.mousePosition has y
			// at the bottom, so on 1920x1080 the x range 1536–1920 and y range 864–1080 form the
			// top-right corner.
			Rect r = new Rect(0f, 0f, Screen.width * 0.2f, Screen.height * 0.2f);
			r.x = Screen.width - r.width;
			r.y = Screen.height - r.height;
			//タッチしているとき、デバッグメニューを開くためのタッチ時間を計算
			bool isInside = r.Contains(Input.mousePosition);
			// Pressing inside starts a 0.5 s countdown. Releasing or leaving the area resets it to
			// 0, and the countdown only restarts on a new press inside.
			if (Input.GetMouseButtonDown(0) && isInside) {
				touchTime = 0.5f;
			} else if (Input.GetMouseButton(0) && isInside && 0f < touchTime) {
				touchTime -= Time.deltaTime;
				if (touchTime <= 0f) {
					this.IsRender = true;
				}
			} else {
				touchTime = 0f;
			}
		}

		if (Input.GetKeyDown(KeyCode.D)) {//debugのd
			this.IsRender = !this.IsRender;
		}

		// The blocker is active only while the menu is open, so its collider stops input from
		// reaching objects behind the menu.
		this.inputBlockerObj.SetActive(this.isRender);
		if (this.isRender) {
			this.CalcGUISize();
		}
	}
	
	/// <summary>
	/// guiScale is the real screen over the default size, e.g. 2272x1280 over 1136x640 gives (2,2).
	/// On a screen wider than the default, x is rescaled relative to y; otherwise y is rescaled
	/// relative to x. For example, 2436x1125 against 1136x640 gives about (1.22,1).
	/// </summary>
	private void CalcGUISize() {
		Vector2 v = SingletonMonoBehaviour<ScreenManager>.Instance.screenSizeDefault;
		float defaultScreenAspect = SingletonMonoBehaviour<ScreenManager>.Instance.ScreenAspectDefault;
		float currentScreenAspect = SingletonMonoBehaviour<ScreenManager>.Instance.ScreenAspect;
		this.guiSize = v;
		this.guiScale = new Vector2(((float)Screen.width / v.x), ((float)Screen.height / v.y));

		Vector2 scaleAdjust = default(Vector2);
		if (defaultScreenAspect < currentScreenAspect) {
			// 標準スケールに合わせるためには Width の扱いを修正する
			scaleAdjust = new Vector2(this.guiScale.x / this.guiScale.y, this.guiScale.y / this.guiScale.y);
		} else {
			// 標準スケールに合わせるためには Height の扱いを修正する
			scaleAdjust = new Vector2(this.guiScale.x / this.guiScale.x, this.guiScale.y / this.guiScale.x);
		}

		// Local space is taken as centred with y up: trans is the top-left corner of the default
		// screen. The GUI rect centre is added with its y flipped downward.
		Vector3 trans = new Vector3(this.guiSize.x * -0.5f * scaleAdjust.x, this.guiSize.y * 0.5f * scaleAdjust.y, 0f);
		// The cast requires the blocker's collider to be a BoxCollider.
		var box = (BoxCollider)this.inputBlockerObj.GetComponent<Collider>();
		box.size = new Vector3(this.debugMenuRect.width * scaleAdjust.x, this.debugMenuRect.height * scaleAdjust.y, 1f);
		var offset = new Vector3(this.debugMenuRect.center.x * scaleAdjust.x, this.debugMenuRect.center.y * scaleAdjust.y, 0f);
		var localPos = trans + Vector3.right * offset.x + Vector3.down * offset.y;
		this.inputBlockerObj.transform.localPosition = localPos;
	}

	/// <summary>
	/// The rect is given as fractions of the screen, e.g. (0,0,0.5,1) on 1136x640 becomes
	/// (0,0,568,640). CalcGUISize runs first so guiSize is current.
	/// </summary>
	public void SetDebugMenuRectByRate(Rect r)
	{
		this.CalcGUISize();
		var newRect = new Rect(r.x * this.guiSize.x, r.y * this.guiSize.y, r.width * this.guiSize.x, r.height * this.guiSize.y);
		this.debugMenuRect = newRect;
	}




	private void OnGUI() {
		bool isRaycast = (this.isRenderMemInfo || this.isRender);
		if (!isRaycast) {
			return;
		}
		// Set the GUI matrix
		GUI.skin = this.guiSkin;
		// The matrix is reset before scaling because ScaleAroundPivot multiplies into the existing
		// matrix. guiScale is only refreshed while the menu is open, so with only the memory bar
		// on it keeps its last value, Vector2.one until the menu is first opened.
		GUI.matrix = Matrix4x4.identity;
		GUIUtility.ScaleAroundPivot(guiScale, Vector2.zero);

		if (this.isRenderMemInfo) {
			this.drawMemInfo();
		}

		if (this.isRender) {
			this.DrawRootDebugMenu();
		}
	}

	private void DrawRootDebugMenu()
	{
		this.RefleshPages();
		GUILayout.BeginArea(this.debugMenuRect, string.Empty, "box");
		if (GUILayout.Button("x"))
		{
			this.IsRender = false;
		}

		if (0 < this.pages.Count)
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("<"))
			{
				// Wraps backward: index 0 with four pages gives (0+3)%4 = 3. The scroll position
				// resets on every page change.
				this.pageIndex = (this.pageIndex + this.pages.Count - 1) % this.pages.Count;
				this.scrollPos = Vector2.zero;
			}
			GUILayout.Label(string.Format("{0} / {1}", this.pageIndex + 1, this.pages.Count), "box");
			if (GUILayout.Button(">"))
			{
				this.pageIndex = (this.pageIndex + 1) % this.pages.Count;
				this.scrollPos = Vector2.zero;
			}
			GUILayout.EndHorizontal();
			if (0 <= this.pageIndex && this.pageIndex < this.pages.Count)
			{
				this.scrollPos = GUILayout.BeginScrollView(this.scrollPos);
				var currentPage = this.pages[this.pageIndex];
				if (currentPage.owner == null) {
					// ゲームオブジェクト破壊検知
					currentPage.content = null;
				}

				// Pages whose owner is inactive, or whose content was cleared, show only a "----"
				// placeholder.
				if (currentPage.content != null && currentPage.owner != null && currentPage.owner.activeSelf)
				{
					if (string.IsNullOrEmpty(currentPage.lable) == false)
					{
						GUILayout.Label("---- " + currentPage.lable);
					}
					currentPage.content();
				}
				else
				{
					GUILayout.Label("----");
				}
				GUILayout.EndScrollView();
			}
		}
		GUILayout.EndArea();
	}


	/// <summary>
	/// The owner decides the page's lifetime and visibility; content draws its GUILayout controls
	/// inside the menu's scroll view.
	/// </summary>
	public class DebugMenuPage
	{
		public GameObject owner;
		public Action content;
		public string lable = string.Empty;
	}
	private enum DebugMenuScaleType {
		A,
		B,
	}
}
