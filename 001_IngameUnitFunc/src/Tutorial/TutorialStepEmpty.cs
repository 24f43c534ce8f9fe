/*
 * Tutorial step with no actions of its own; it only gets the base side effects.
 */
using UnityEngine;
using System.Collections;

namespace Tutorial
{
	public class TutorialStepEmpty : TutorialStepBase
	{
		public TutorialStepEmpty( int _curTutorialStep ) : base(_curTutorialStep)
		{
		}
		
		protected override IEnumerator Enter2()
		{
			yield break;
		}
		
		public override void Exit()
		{
			base.Exit();
		}
	}
}
