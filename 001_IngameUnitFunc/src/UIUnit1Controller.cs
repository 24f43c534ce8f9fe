/*
 * Fills one unit panel. Each stat setter stores its value and writes it to its text object,
 * showing a negative value as blank. WorkType passes through to the work-type mark, and
 * IsNotSelectSupport shows or hides the notice object. Setup finds the icon and mark components in
 * their prefab children and hides the notice. Until Setup has found the mark, WorkType reads
 * Normal and ignores writes.
 */
using UnityEngine;

/// <summary>
/// One unit of a unit group panel: its icon, its HP, AP, ATK and DFS (a negative value shows as
/// blank) and its work-type mark. IsNotSelectSupport shows the "no support chosen" notice instead
/// of the values.
/// </summary>
public class UIUnit1Controller : MonoBehaviour
{
	[SerializeField]
	private PrefabInPrefab unitIconPrefab;
	[SerializeField]
	private PrefabInPrefab workTypePrefab;
	[SerializeField]
	private GameObject hpTextObj;
	[SerializeField]
	private GameObject apTextObj;
	[SerializeField]
	private GameObject atkTextObj;
	[SerializeField]
	private GameObject dfsTextObj;
	[SerializeField]
	private GameObject notSelectSupportObj;

	private UnitIconController unitIcon;
	private UIUnitGroupWorkTypeController workType;
	private int hp;
	private int ap;
	private int atk;
	private int dfs;
	private bool isNotSelectSupport;

	public UnitIconController UnitIcon
	{
		get
		{
			if (unitIcon == null)
			{
				unitIcon = unitIconPrefab.GetComponentFromChild<UnitIconController>();
			}
			return unitIcon;
		}
	}

	public void Setup()
	{
		// Reading the property finds and caches the icon component now, so later reads need no
		// search.
		var _ = UnitIcon;
		if (workTypePrefab != null)
		{
			workType = workTypePrefab.GetComponentFromChild<UIUnitGroupWorkTypeController>();
		}
		// Goes through the property so the notice object is hidden too.
		IsNotSelectSupport = false;
	}

	public int Hp { get { return hp; } set { hp = value; SetValueText(hpTextObj, value); } }
	public int Ap { get { return ap; } set { ap = value; SetValueText(apTextObj, value); } }
	public int Atk { get { return atk; } set { atk = value; SetValueText(atkTextObj, value); } }
	public int Dfs { get { return dfs; } set { dfs = value; SetValueText(dfsTextObj, value); } }

	public UnitGroupWorkType WorkType
	{
		get { return workType != null ? workType.WorkType : UnitGroupWorkType.Normal; }
		set
		{
			if (workType != null)
			{
				workType.WorkType = value;
			}
		}
	}

	public bool IsNotSelectSupport
	{
		get { return isNotSelectSupport; }
		set
		{
			isNotSelectSupport = value;
			if (notSelectSupportObj != null)
			{
				notSelectSupportObj.SetActive(value);
			}
		}
	}

	private static void SetValueText(GameObject textObj, int value)
	{
		if (textObj != null)
		{
			// A missing text object is skipped. Setting Hp to -1 stores -1 but shows an empty
			// text.
			AnyTextMeshController.GetOrAddComponent(textObj).Text = value < 0 ? string.Empty : value.ToString();
		}
	}
}
