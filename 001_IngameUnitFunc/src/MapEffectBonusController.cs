/*
 * Plays a bonus effect: Setup picks a font sprite named after the bonus number and starts the
 * object's animation.
 */
using UnityEngine;

public class MapEffectBonusController : MonoBehaviour
{
	public const int Bonus_baseLevel = 28;
	public const int Bonus_baseExp = 29;
	public const int Bonus_rankItem = 30;
	public const int Bonus_expItem = 31;
	public const int Bonus_maxLevelItem = 32;
	public const int bonus_rankup = 33;
	public const int Bonus_levelup = 34;

	[SerializeField]
	tk2dSprite bonusSprite;

	#region Setup
	public void Setup(int bonus)
	{
		// Bonus 28 selects "frd_dungeon_font_28"; values below 10 get a leading zero, such as 05.
		bonusSprite.SetSprite(string.Format("frd_dungeon_font_{0:D2}", bonus));
		GetComponent<Animation>().Play();
	}
	#endregion

	/// <summary>
	/// phase indexes SeEvolve, which has one entry, so only phase 0 is valid.
	/// </summary>
	void PlaySe(int phase)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SeEvolve[phase]);
	}

	static readonly int[] SeEvolve = new int[]
		{
			3116,
		};
}
