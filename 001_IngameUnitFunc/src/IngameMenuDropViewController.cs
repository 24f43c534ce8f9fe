/*
 * Menu page that, on activation, finds the drop summary controller in its embedded prefab and
 * moves it under dropViewAnchor at zero offset. Setup then passes the progress model to it, so
 * Setup relies on OnActivated having run first.
 */
using System;
using UnityEngine;

public class IngameMenuDropViewController : MenuViewController
{
	///////

	[SerializeField]
	private PrefabInPrefab
		dropViewPrefab;

	private UIDropSummaryController
		dropView;

	[SerializeField]
	private Transform
		dropViewAnchor;

	///////

	protected override float MenuOutDuration
	{
		get { return 0.0f; }
	}

	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(null);

		// 追加コンポーネントの初期化

		dropView = dropViewPrefab.GetComponentFromChild<UIDropSummaryController>();
		
		dropView.transform.parent = dropViewAnchor;
		dropView.transform.localPosition = Vector3.zero;

		Util.Invoke(whenFinished);
	}

	public void Setup(IngameProgressModel progress)
	{
		dropView.Setup(progress);
	}
}
