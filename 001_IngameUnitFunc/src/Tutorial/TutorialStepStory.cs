/*
 * Tutorial step that limits input to the Tutorial layer, waits focusDelaySec, plays the theater
 * dialog for storyId, and ends by calling its own Exit.
 */
using UnityEngine;
using System.Collections;

namespace Tutorial
{
	public class TutorialStepStory : TutorialStepBase
	{
		float focusDelaySec;
		int storyId;
		
		public TutorialStepStory( int _curTutorialStep, float _focusDelaySec, int _storyId ) : base( _curTutorialStep )
		{
			this.focusDelaySec = _focusDelaySec;
			this.storyId = _storyId;
		}

		protected override IEnumerator Enter2()
		{
			int layerMask = LayerMask.GetMask( EngineUiLayerType.Tutorial.ToString() );
			//今のうちに入力と画面を一時的な状態にしとく
			SingletonMonoBehaviour<InputManager>.Instance.HackCamera( layerMask );
			
			// ボタンが描画されるのを待つ
			yield return new WaitForSeconds( this.focusDelaySec );
		
			IEnumerator routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowTheaterDialog(this.storyId);
			while( routine.MoveNext() )
			{
				yield return routine.Current;
			}
			
			// Calling Exit here releases the camera hack as soon as the dialog finishes, without
			// waiting for the caller to end the step.
			this.Exit();
		}
		
		public override void Exit()
		{
			SingletonMonoBehaviour<InputManager>.Instance.UnhackCamera();
			base.Exit();
		}
	}
}
