using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit status panel: one page for each Types.UnitInformation (status, normal action, skill
/// action, leader skill, ability, element, flavor). A tap on the panel shows the next of the pages it
/// was given; the close button raises OnClose.
/// </summary>
public class UnitStatusController : MonoBehaviour
{
	/// <summary>
	/// Indexed by Types.UnitInformation.
	/// </summary>
	[SerializeField]
	private GameObject[] pageObjs;
	[SerializeField]
	private GameObject closeButtonObj;
	[SerializeField]
	private GameObject nextButtonObj;
	/// <summary>
	/// Shown only in tech quests, where units level up during the quest.
	/// </summary>
	[SerializeField]
	private GameObject[] techQuestObjs;

	public event Action OnClose;

	private bool isTechQuest;
	public bool IsTechQuest
	{
		get { return isTechQuest; }
		set
		{
			isTechQuest = value;
			if (techQuestObjs != null)
			{
				foreach (var obj in techQuestObjs)
				{
					obj.SetActive(value);
				}
			}
		}
	}

	private List<Types.UnitInformation> infos = new List<Types.UnitInformation>();
	private int infoIndex;

	private PlayerUnitModel unit;
	private UnitMasterModel master;
	private bool isMaxLevel;
	private bool isOwned;

	void Awake()
	{
		if (closeButtonObj != null)
		{
			var close = closeButtonObj.GetComponent<UITouchController>();
			if (close != null)
			{
				close.onClick += () => Util.Invoke(OnClose);
			}
		}
		if (nextButtonObj != null)
		{
			var next = nextButtonObj.GetComponent<UITouchController>();
			if (next != null)
			{
				next.SetSeType(Types.SeType.Select);
				next.onClick += ShowNextPage;
			}
		}
	}

	/// <summary>
	/// A player's unit at its own level.
	/// </summary>
	public void Setup(PlayerUnitModel _unit, IList<Types.UnitInformation> _infos, Types.UnitInformation info, bool isCloseVisible)
	{
		SetInfos(_infos, info, isCloseVisible);
		SetUnit(_unit);
	}

	/// <summary>
	/// A unit from the master data: isMaxLevel shows its values at its highest level, isOwned shows
	/// the pages a player who has the unit sees (the others show only the status).
	/// </summary>
	public void SetupMaster(UnitMasterModel _master, IList<Types.UnitInformation> _infos, Types.UnitInformation info, bool _isMaxLevel, bool _isOwned, bool isCloseVisible)
	{
		SetInfos(_infos, info, isCloseVisible);
		SetUnitMaster(_master, _isMaxLevel, _isOwned);
	}

	public void SetUnit(PlayerUnitModel _unit)
	{
		unit = _unit;
		master = _unit.Master;
		isMaxLevel = false;
		isOwned = true;
		ShowPage();
	}

	public void SetUnitMaster(UnitMasterModel _master, bool _isMaxLevel, bool _isOwned)
	{
		unit = null;
		master = _master;
		isMaxLevel = _isMaxLevel;
		isOwned = _isOwned;
		if (!isOwned)
		{
			infoIndex = Mathf.Max(0, infos.IndexOf(Types.UnitInformation.Status));
		}
		ShowPage();
	}

	private void SetInfos(IList<Types.UnitInformation> _infos, Types.UnitInformation info, bool isCloseVisible)
	{
		infos = new List<Types.UnitInformation>(_infos);
		infoIndex = Mathf.Max(0, infos.IndexOf(info));
		if (closeButtonObj != null)
		{
			closeButtonObj.SetActive(isCloseVisible);
		}
	}

	private void ShowNextPage()
	{
		if (infos.Count == 0 || !isOwned)
		{
			return;
		}
		infoIndex = (infoIndex + 1) % infos.Count;
		ShowPage();
	}

	private IUnitWithLvModel UnitWithLv
	{
		get
		{
			if (unit != null)
			{
				return unit.UnitWithLv;
			}
			return master.GetWithLv(isMaxLevel ? master.lvMax : 1, 0);
		}
	}

	private void ShowPage()
	{
		if (master == null || infos.Count == 0)
		{
			return;
		}
		var info = infos[infoIndex];
		if (pageObjs != null)
		{
			for (int i = 0; i < pageObjs.Length; i++)
			{
				pageObjs[i].SetActive(i == (int)info);
			}
		}
		if (pageObjs == null || pageObjs.Length <= (int)info)
		{
			return;
		}
		var page = pageObjs[(int)info];
		switch (info)
		{
			case Types.UnitInformation.Status:
				var parameter = page.GetComponentInChildren<UnitParameterController>(true);
				if (parameter != null && unit != null)
				{
					parameter.Setup(unit);
				}
				break;
			case Types.UnitInformation.NormalAction:
				var normalAction = page.GetComponentInChildren<NormalActionUIController>(true);
				if (normalAction != null && 0 < master.NActs.Length)
				{
					normalAction.Setup(master, master.NActs[0], UnitWithLv);
				}
				break;
			case Types.UnitInformation.Element:
				var element = page.GetComponentInChildren<ElementUIController>(true);
				if (element != null)
				{
					element.Setup(master);
				}
				break;
			case Types.UnitInformation.Flavor:
				var flavor = page.GetComponentInChildren<FlavorUIController>(true);
				if (flavor != null)
				{
					flavor.Setup(master);
				}
				break;
			default:
				foreach (var frame in page.GetComponentsInChildren<UnitStatusBaseController>(true))
				{
					frame.Setup(master);
				}
				break;
		}
	}
}
