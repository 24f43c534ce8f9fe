/*
 * Runs a tutorial step that points a hand at one button. Enter2 narrows input to the Tutorial
 * layer, waits for focusDelaySec, lifts the button onto that layer, detaches its tk2dUIItem from
 * the parent item, and places a hand over the button on the overlay. Exit undoes each of these
 * changes, using the fields that Enter2 filled in.
 */
using UnityEngine;
using System.Collections;

namespace Tutorial
{
	public class TutorialStepAnyButtonTap : TutorialStepBase
	{
		float focusDelaySec;
		GameObject tapHandObj;
		GameObject targetBtnObj;
		tk2dUIItem targetUIItem;
		tk2dUIItem targetParentUIItem;
		Camera targetCamera;
		int targetBtnLayer;
		public TutorialStepAnyButtonTap( int _curTutorialStep, float _focusDelaySec, Camera _targetCamera, GameObject _targetBtnObj ) : base( _curTutorialStep )
		{
			this.focusDelaySec = _focusDelaySec;
			this.targetBtnObj = _targetBtnObj;
			this.targetCamera = _targetCamera;
		}

		protected override IEnumerator Enter2()
		{
			int layerMask = LayerMask.GetMask( EngineUiLayerType.Tutorial.ToString() );

			//今のうちに入力と画面を一時的な状態にしとく
			SingletonMonoBehaviour<InputManager>.Instance.HackCamera( layerMask );

			// ボタンが描画されるのを待つ
			yield return new WaitForSeconds( this.focusDelaySec );

			//指差しボタンのレイヤー変更
			this.targetBtnLayer = this.targetBtnObj.layer;
			this.targetBtnObj.SetLayerRecursively( EngineUiLayerType.Tutorial.ToString() );

			// 表示上のボタン状態には影響を与えないで、あくまでレイヤーを上書き（TouchPriority)
			// したいので、RemoveParentする。
			this.targetUIItem = this.targetBtnObj.transform.FindComponentRecursively<tk2dUIItem>( true );
			if( this.targetUIItem != null )
			{
				// The parent is remembered so Exit can reattach it. If the button has no
				// tk2dUIItem, both fields stay null and Exit skips reattaching.
				this.targetParentUIItem = this.targetUIItem.ParentUIItem;
				this.targetUIItem.RemoveParent();
			}

			// 指差し手
			this.tapHandObj = UIFactory.CreateTutorialTapHand();
			this.tapHandObj.transform.position = CameraHelper.ToOtherCameraWorldPoint( this.targetCamera, SingletonMonoBehaviour<OverlayManager>.Instance.OverlayCamera, this.targetBtnObj.transform.position ); //小カメラの座標を大カメラに変換してポジションを合わせる
			//手が対象ボタンよりも後に描画されるようにする
			this.tapHandObj.SetLayerRecursively( "Overlay" );
			this.tapHandObj.SetSortingLayerRecursively( "Overlay" );

		}

		public override void Exit()
		{
			if( this.targetUIItem != null && this.targetParentUIItem != null )
			{
				this.targetUIItem.ManuallySetParent( this.targetParentUIItem );
			}

			if (this.targetBtnObj != null)
			{
				this.targetBtnObj.SetLayerRecursively(targetBtnLayer);
			}

			SingletonMonoBehaviour<InputManager>.Instance.UnhackCamera();

			GameObject.Destroy( this.tapHandObj );

			base.Exit();
		}
	}
}
