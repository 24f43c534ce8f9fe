/*
 * Tutorial step that shows a named prefab on the overlay at the overlay's ViewRoot position. The
 * prefab stays until the screen is tapped and is then destroyed.
 */
using UnityEngine;
using System.Collections;
namespace Tutorial
{
	public class TutorialStepShowPrefab : TutorialStepBase
	{
		string prefabName;
		public TutorialStepShowPrefab ( int _curTutorialStep, string _prefabName )
			: base(_curTutorialStep)
		{
			prefabName = _prefabName;
		}
		
		protected override IEnumerator Enter2()
		{
			GameObject tutorialStepPrefab = GameObjectHelper.GetPrefab(prefabName);
			GameObject tutorialStepObj = GameObjectHelper.Instantiate (tutorialStepPrefab);
			IngameHelper.SetLayerParams2 (tutorialStepObj, "Overlay", "Default", 0);
			tutorialStepObj.transform.position = SingletonMonoBehaviour<OverlayManager>.Instance.ViewRoot.transform.position;
			
			IEnumerator routine = TutorialStreams.Routine_WaitScreenTap ();
			while (routine.MoveNext ()) {
				yield return routine.Current;
			}
			
			// The object is destroyed inside Enter2, so Exit has nothing to clean up; it lives
			// only while the tap wait runs.
			GameObject.DestroyImmediate (tutorialStepObj);
		}
		public override void Exit ()
		{
			base.Exit ();
		}
	}
}
