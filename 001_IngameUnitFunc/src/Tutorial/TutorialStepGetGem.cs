/*
 * Tutorial step that sets the user's gem count to the configured free default, then waits until a
 * common dialog announcing the amount closes.
 */
using UnityEngine;
using System.Collections;

namespace Tutorial
{
	public class TutorialStepGetGem : TutorialStepBase
	{
		public TutorialStepGetGem( int _curTutorialStep )
			: base( _curTutorialStep )
		{
		}

		protected override IEnumerator Enter2()
		{
			int gotGem = SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_DefaultFreeGem;
			// This assigns rather than adds, so any earlier gem count is replaced.
			SingletonMonoBehaviour<UserManager>.Instance.User.gem = gotGem;

			// Text 14006 is formatted with the gem count and then inserted into text 14001.
			string body = string.Format( TextHelper.Get( 14001 ), string.Format( TextHelper.Get( 14006 ), gotGem ) );
			IEnumerator routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowCommonDialog( TextHelper.Get( 14000 ), body );
			while(routine.MoveNext())
			{
				yield return routine.Current;
			}
		}

		public override void Exit ()
		{
			base.Exit();
		}

	}
}
