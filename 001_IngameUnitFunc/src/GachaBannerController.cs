/*
 * Shows one gacha banner and turns a player's draw request into a call to the draw callback
 * supplied from outside. Set must run first: it fills the labels and sprites, and stores the gacha
 * parameters and the draw callback that every trigger method reads. TriggerSingle checks tutorial
 * state, unit-box space and currency, then opens a dialog whose choices lead to one of the four
 * when* methods. Each of those passes the gacha id, the draw count (1 or 10) and whether gems pay
 * to the draw callback. Item id 1 is handled as gems throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;


public class GachaBannerController : MonoBehaviour
{
	[SerializeField]
	TextMesh bannerText;
	[SerializeField]
	TextMesh itemName;
	[SerializeField]
	TextMesh itemCount;

	[SerializeField]
	BundleSpriteSwitcher bannerSwitcher;
	[SerializeField]
	BundleSpriteSwitcher titleSwitcher;
	[SerializeField]
	BundleSpriteSwitcher itemCountSwitcher;
	[SerializeField]
	BundleSpriteSwitcher drawSwitcher;

	[SerializeField]
	tk2dSprite itemIcon;

	[SerializeField]
	GameObject gachaDrawBtnObj;
	public GameObject GachaDrawBtnObj{ get {return gachaDrawBtnObj; } }
	[SerializeField]
	GameObject recommendButton;

	[SerializeField]
	GameObject buttonSet;

	public GachaParamMasterModel gachaParam{ get; private set; }

	/// <summary>
	/// Draw callback arguments, as passed by the when* methods: gacha id, draw count, true when
	/// gems pay, and a completion callback. The item-paid variants use that callback to deduct the
	/// spent items locally.
	/// </summary>
	System.Action<int,int,bool,System.Action> whenDraw;
	void OnEnable()
	{
	}
	/// <summary>
	/// Parents the banner under content and resets its local position. Stores the parameters that
	/// the trigger methods read later, so calling any trigger before Set fails on null fields.
	/// </summary>
	public void Set(GameObject content,GachaParamMasterModel _gachaParam,System.Action<int,int,bool,System.Action> _whenDraw)
	{
		transform.parent = content.transform;
		transform.localPosition = new Vector3 (0, 0, 0);

		gachaParam = _gachaParam;

		whenDraw = _whenDraw;

		itemName.text = SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters.getOrNull (gachaParam.itemId).name;

		// Master text marks line breaks with the "¥n" sequence, which is turned into a real
		// newline here.
		bannerText.text = gachaParam.bannerText.Replace ("¥n", "\n");

		BundleSpriteSwitcher.AddComponentTo(itemIcon).SwitchByItemSpriteName(SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(gachaParam.itemId).SpriteName, null);
		// Item id 1 is the gem currency, so its count comes from User.gem rather than the user's
		// item counts.
		switch (gachaParam.itemId) 
		{
		case 1:
			itemCount.text = SingletonMonoBehaviour<UserManager>.Instance.User.gem.ToString();
			break;
		default:
			itemCount.text = SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(gachaParam.itemId).ToString();
			break;
		}

		// A zero bannerId or partId leaves the sprites already set on the prefab in place.
		if (gachaParam.bannerId != 0) 
		{
			string bundle = ResourceHelper.GetGachaBannerName(gachaParam.bannerId);
			bannerSwitcher.Switch (bundle + "_SpriteCollection", bundle, null);
		}
		if (gachaParam.partId != 0) 
		{
			var bundle = "gacha_parts_SpriteCollection";
			titleSwitcher.Switch(bundle, ResourceHelper.GetGachaTitleName (gachaParam.partId), null);
			drawSwitcher.Switch (bundle, ResourceHelper.GetGachaButtonName (gachaParam.partId), null);
			itemCountSwitcher.Switch(bundle, ResourceHelper.GetGachaPossessionName (gachaParam.partId), null);
		}


		// With no recommend text the recommend button is hidden and the remaining button group is
		// shifted to local x = -80.
		if (gachaParam.recommend == string.Empty) 
		{
			recommendButton.SetActive (false);
			buttonSet.transform.SetLocalPositionX( - 80f );
		}



	}
	public void TriggerSingle()
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		// During the tutorial only the configured tutorial gacha reacts, with a single gem draw
		// and no dialog; any other banner does nothing.
		if (user.IsInTutorial)
		{
			var tutorialGachaId = SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_TutorialGachaId;
			if (gachaParam.id == tutorialGachaId)
			{
				whenGemSingle();
			}
			return;
		}
		// The unit-box-full warning applies only to non-gem gachas; gem gachas skip straight to
		// the price check.
		if (gachaParam.itemId != 1 && UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
				TextHelper.Get(7001),
				TextHelper.Get(7002),
				() => { });
		}
		else
		{
			if (gachaParam.itemId == 1)
			{
				// When the price exceeds the gems held, the shortage dialog is shown, and its
				// first callback opens the purchase screen.
				if (gachaParam.price > user.gem)
				{
					SingletonMonoBehaviour<DialogManager>.Instance.ShowGachaGemShortageDialog(gachaParam.price, 
						() => { 
						MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowPurchase (() => {});
					} , 
					() => { }, () => { });
				}
				else
				{
					SingletonMonoBehaviour<DialogManager>.Instance.ShowGachaGemDialog(
						gachaParam.gachaTitle,
						gachaParam.gachaText,
						gachaParam.price,
						whenGemSingle,
						whenGemMulti,
						() => { },
						() => { });
				}	
			}
			else
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowGachaTicketDialog(
					gachaParam.gachaTitle,
					gachaParam.gachaText,
					gachaParam.itemUnit,
					gachaParam.price,
					SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(gachaParam.itemId),
					whenItemSingle,
					whenItemMulti,
					() => { },
					() => { });
			}
		}
	}

	public void whenGemSingle()
	{
		whenDraw.Invoke(gachaParam.id, 1, true ,
			() => 
			{
			});
	}

	/// <summary>
	/// Ten gem draws; no completion work is passed, so no local count changes here.
	/// </summary>
	public void whenGemMulti()
	{
		int plur = 10;
		whenDraw.Invoke(gachaParam.id, plur, true ,
			() => 
			{
			});
	}

	public void whenItemSingle()
	{
		whenDraw.Invoke(gachaParam.id, 1, false  ,
			() => 
			{
				int before = SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(gachaParam.itemId);
				// Deducts one draw's price, e.g. 5 items held at price 1 leaves 4.
				SingletonMonoBehaviour<UserManager>.Instance.User.SetItemCount(gachaParam.itemId, before - gachaParam.price);
			});
	}

	public void whenItemMulti()
	{
		int plur = 10;
		whenDraw.Invoke(gachaParam.id, plur, false ,
			() => 
			{
				int before = SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(gachaParam.itemId);
				// Deducts the price of all ten draws, e.g. 25 held at price 2 leaves 25 - 20 = 5.
				SingletonMonoBehaviour<UserManager>.Instance.User.SetItemCount(gachaParam.itemId, before - (gachaParam.price * plur));
			});
	}

	/// <summary>
	/// Requests the lineup for this gacha and, once the response arrives, builds a text of the drop
	/// rate per rarity followed by unit names grouped by rarity, and shows it in a text viewer
	/// dialog.
	/// </summary>
	void TriggerLineup()
	{
		WWWHelper.RequestGachaLineup(gachaParam.id, 
		                             (GachaLineupOperationResult res) => 
		                             {
			// viewText生成
			var viewText = gachaParam.lineupText;
			viewText += "\n";
			var lineups = res.lineups.ToList();
			// Sorts by rarity descending, so the highest rarity is listed first in both sections.
			lineups.Sort((a, b) => b.rarity - a.rarity);
			lineups.Foreach((lineup) =>
			                {
				viewText += "\n";
				// Percent is divided by 100 for display, e.g. 350 shows as 3.5.
				viewText += string.Format(
					TextHelper.Get(19007),// レア度ごとの排出率
					Constants.RarityAlphabet[lineup.rarity],
					lineup.percent / 100f
					);
			});
			lineups.Foreach((lineup) =>
			                {
				viewText += "\n";
				viewText += string.Format(
					TextHelper.Get(19008),// レア度{0}
					Constants.RarityAlphabet[lineup.rarity]
					);
				lineup.units.Foreach((unit) =>
				                     {
					viewText += "\n";
					viewText += string.Format(
						TextHelper.Get(19009),	// ・{0}
						SingletonMonoBehaviour<UnitManager>.Instance.GetMaster(unit).name
						);
				});
			});

			SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog
				(
					gachaParam.gachaTitle,
					viewText,
					null,
					22,
					false
				);
		}
		).ToObservable().Subscribe();
	}

	/// <summary>
	/// Parses the recommend string as comma-separated "unitId:gray" entries and opens the unit
	/// detail recommend view. For example, "101:255,102" gives unit 101 drawn white and unit 102
	/// with gray 0, i.e. black.
	/// </summary>
	void TriggerRecommend()
	{
		var recommendDataList = new List<UnitDetailUIController.RecommendUnitData>();

		gachaParam.recommend
			.Split(',')
				.Foreach( (str) => { 
				var pair = str.Split(':');
				byte color = 0;
				if (pair.Length >= 2)
				{
					// byte.Parse throws on values outside 0 to 255 or on non-numeric text, and
					// int.Parse below does the same for a bad unit id.
					color = byte.Parse(pair[1]);
				}

				recommendDataList.Add 
					( new UnitDetailUIController.RecommendUnitData
					  (
						SingletonMonoBehaviour<UnitManager>.Instance.GetMaster(int.Parse(pair[0])),
						new Color32(color,color,color,255)
						)
					);
			});

		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>
			.Instance.ShowUnitDetailRecommend(recommendDataList, null);
	
	}
}
