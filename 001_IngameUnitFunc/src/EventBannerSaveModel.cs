/*
 * Saved record of which banner was read and the time it was read.
 */
using UnityEngine;
using System;

public class EventBannerSaveModel
{
	public int bannerId;
	public DateTime readedTime;
}
