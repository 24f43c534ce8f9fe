/*
 * A login bonus entry: its type, its count and a sendBonus flag.
 */
using UnityEngine;


namespace HomeOperation{
	public class LoginBonusModel{
		public int	loginType;
		public int	count;
		public byte	sendBonus;
		
		
		public LoginBonusModel()
		{
		}
	}
}
