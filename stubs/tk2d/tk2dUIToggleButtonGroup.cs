// Stand-in for 2D Toolkit's tk2dUIToggleButtonGroup: keeps which button of the group is selected and
// raises OnChange when the selection changes.
using System;
using UnityEngine;

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	int selectedIndex = -1;

	public event Action<tk2dUIToggleButtonGroup> OnChange;

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (value == selectedIndex) return;
			selectedIndex = value;
			if (OnChange != null) OnChange(this);
		}
	}
}
