/*
 * Dialog that shows a web page or a bundled local file in an embedded web view. Awake initialises
 * the view, and Setup sets the margins, loads the address and stores the close callback. OnAppear
 * makes the view visible, and TriggerClose hides it before hiding the dialog with that callback.
 */
using System;
using UnityEngine;

public class WebOpenDialogController : DialogController {
	WebViewObject webViewObject;
	[SerializeField]
	private GameObject webAnchorObj;
	[SerializeField]
	private tk2dSlicedSprite closeAreaBgSprite;

	System.Action whenClose;

	void Awake()
	{
		webViewObject = GameObjectHelper.GetComponentWithAssert<WebViewObject> (webAnchorObj);
		webViewObject.Init (Util.DoNothing);
	}

	public void Setup(string urlOrLocalFilePath, System.Action _returnDialog)
	{
		WebViewSizeCalculation ();

		// A path that starts with "http", including "https", is loaded as it is. Anything else is
		// resolved under the streaming assets folder.
		if( urlOrLocalFilePath.IndexOf("http") == 0 ){
			//http ではじまっていたらそのまま表示
			string url = urlOrLocalFilePath;
			webViewObject.LoadURL (url);
		} else {
			//http ではじまってなかったら、ローカルファイルとして表示
			string fileName = urlOrLocalFilePath;
			string path = GetLocalFilePath (fileName);
			webViewObject.LoadURL (path);
		}
		whenClose = _returnDialog;
	}

	public override void OnAppear ()
	{
		base.OnAppear ();
		webViewObject.SetVisibility (true);
	}

	void TriggerClose()
	{
		webViewObject.SetVisibility (false);
		Hide (whenClose);
	}

	public static string GetLocalFilePath(string fileName)
	{
		string url = Application.streamingAssetsPath + "/" + fileName;
		
		// A streaming assets path that is itself a URL, as on Android where the folder lies inside
		// the package, is replaced by an android_asset file URL.
		if( url.Contains("://") ){
			url = "file:///android_asset/" + fileName;
			return url;
		}
		
		return url;
	}
	

	void WebViewSizeCalculation()
	{
		int widthMargin = 0;

		ScreenManager sm = ScreenManager.Instance;
		//余白は自動計算で求められる。

		//上下幅は固定
		float topSideHeigh = 80;
		float bottomSideHeigh = 40;
		int topMargin = 0;
		int bottomMargin = 0;
		bool isWidthExtend = sm.ScreenPixels.x > sm.screenSizeDefault.x;

		// Margins scale by this ratio. With NativeScreenSize.x 1080 and ScreenPixels.x 540, the
		// ratio is 2 and the bottom margin is 160. The side margins are 80 only when the screen is
		// wider than the default, and the top margin stays 0.
		float ratio = sm.NativeScreenSize.x / sm.ScreenPixels.x;//スクリーンサイズの変化率

		bottomMargin = (int)(topSideHeigh * ratio);

		if (isWidthExtend)
			widthMargin = (int)(bottomSideHeigh * ratio);

		webViewObject.SetMargins (widthMargin, topMargin, widthMargin, bottomMargin);
	}
}
