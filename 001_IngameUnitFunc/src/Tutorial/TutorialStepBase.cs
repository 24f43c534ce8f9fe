/*
 * Base for tutorial steps. The constructor already moves the user's tutorialId to the step after
 * curTutorialStep, and Enter posts the step silently before running the subclass's Enter2.
 */
using System.Collections;

namespace Tutorial
{
	public class TutorialStepBase
	{
		public int curTutorialStep;
		public TutorialStepBase( int _curTutorialStep )
		{
			this.curTutorialStep = _curTutorialStep;

			SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId = TutorialStepMasterManager.Instance.GetNextStep( _curTutorialStep );
		}
		protected virtual IEnumerator Enter2()
		{
			yield break;
		}

		public IEnumerator Enter()
		{
			// サイレントにPOSTする
			WWWHelper.RequestTutorialSilent( this.curTutorialStep );

			IEnumerator routine = Enter2 ();
			// Each value Enter2 yields is passed outward, so a WaitForSeconds inside it still
			// pauses the coroutine that runs Enter.
			while (routine.MoveNext ()) {
				yield return routine.Current;
			}
			yield break;
		}

		public virtual void Exit()
		{
		}
	}
}
