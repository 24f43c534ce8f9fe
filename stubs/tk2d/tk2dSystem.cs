// Stand-in for 2D Toolkit's tk2dSystem: loads a tk2d asset (e.g. a sprite collection) by name through
// UnityEngine.Resources; null when the asset is not there.
using UnityEngine;

public class tk2dSystem
{
	public static T LoadResourceByName<T>(string name) where T : Object
	{
		return Resources.Load<T>(name);
	}
}
