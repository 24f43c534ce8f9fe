using UnityEngine;

/// <summary>
/// The resource-load screen: brings the asset bundles up to the server's version, showing how many
/// of them are done, then opens the next scene.
/// </summary>
public class ResourceLoadViewController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIProgressBar progressBar;
	[SerializeField]
	private GameObject progressTextObj;

	public void Setup(Constants.Scene nextScene)
	{
		SetProgress(0, 0);
		SingletonMonoBehaviour<AssetBundleManager>.Instance.PreLoadAssetBundle(
			() => SingletonMonoBehaviour<SceneManager>.Instance.StartScene(nextScene),
			SetProgress);
	}

	private void SetProgress(int count, int countMax)
	{
		if (progressBar != null)
		{
			progressBar.Value = MathHelper.DivSafe((float)count, countMax, 0f);
		}
		if (progressTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(progressTextObj).Text = countMax <= 0 ? string.Empty : count + "/" + countMax;
		}
	}
}
