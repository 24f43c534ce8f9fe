using System;
using UnityEngine;

/// <summary>
/// The map-making gauge overlay: how many maps the player has made lately out of the gauge limit
/// (it heals day by day), and the button that goes on to making one.
/// </summary>
public class MapCreateGaugeUIController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIProgressBar gauge;
	[SerializeField]
	private GameObject countTextObj;
	[SerializeField]
	private GameObject createButtonObj;

	private Action whenCreate;

	/// <summary>
	/// whenCreate runs on the create button; null hides the button (the gauge is shown only).
	/// </summary>
	public void Setup(Action _whenCreate)
	{
		whenCreate = _whenCreate;
		int count = SingletonMonoBehaviour<UserManager>.Instance.GetMapCreateCount();
		int limit = SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CreateGaugeLimit;
		if (gauge != null)
		{
			gauge.Value = MathHelper.DivSafe(count, limit, 0f);
		}
		if (countTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(countTextObj).Text = count + "/" + limit;
		}
		if (createButtonObj != null)
		{
			createButtonObj.SetActive(whenCreate != null);
			var touch = createButtonObj.GetComponent<UITouchController>();
			if (touch != null)
			{
				touch.onClick -= OnCreate;
				touch.onClick += OnCreate;
			}
		}
	}

	private void OnCreate()
	{
		Util.Invoke(whenCreate);
	}

	public void Hide(Action onHidden = null)
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
		Util.Invoke(onHidden);
	}
}
