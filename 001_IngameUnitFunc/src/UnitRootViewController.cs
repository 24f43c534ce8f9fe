/*
 * Builds the unit tab's root menu as an ordered list of label and action pairs. Each action, when
 * run, hands a MenuFactory method to navigation.PushView.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The unit tab's root menu: deck, unit box, compound, fusion, evolution, sale and library.
/// </summary>
public class UnitRootViewController : MenuListBaseController
{
	protected override List<UniRx.Tuple<string, Action>> GetListItems()
	{
		var list = new List<UniRx.Tuple<string, Action>>();
		// The cast gives Tuple.Create a delegate type to infer from, since a bare lambda cannot
		// fix the generic argument. The method group itself is passed, so no view is built while
		// the list is made.
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_DECK, (Action)(() => navigation.PushView(MenuFactory.CreateUnitDeckView))));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_BOX, (Action)(() => navigation.PushView(MenuFactory.CreateUnitBoxView))));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_COMPOUND, (Action)(() => navigation.PushView(MenuFactory.CreateUnitCompoundView))));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_FUSION, (Action)(() => navigation.PushView(MenuFactory.CreateUnitFusionView))));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_EVOLVE, (Action)(() => navigation.PushView(MenuFactory.CreateUnitEvolveView))));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_SELL, (Action)(() => navigation.PushView(MenuFactory.CreateSellView))));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.UNIT_ROOT_LIBRARY, (Action)(() => navigation.PushView(MenuFactory.CreateUnitLibraryView))));
		return list;
	}
}
