/*
 * A board piece view for traps and obstacles that maps three motion IDs to sprite animation clips
 * and plays wakeup, attack, end and standby effects as coroutines on one SingleCoroutineUpdater,
 * which Step advances. One of the two Setup overloads must run before any other method, because it
 * creates the updater, the animator and the clip table. hasWakeupEffect decides whether wakeup and
 * standby effects run at all. Wakeup raises the piece to focusSortingOrder, and the end and
 * standby effects put it back to defaultSortingOrder.
 */
using System.Collections;
using System.Collections.Generic;
using tk2dRuntime.TileMap;
using System;
using UnityEngine;

/// <summary>
/// トラップ用のマネージャー.
/// </summary>
public class IngameTrapPieceViewController : IngamePieceViewController
{
	/// <summary>
	/// モーションID.
	/// </summary>
	public enum EnTrapMotionId
	{
		Standby,
		Start,
		Active,
	}

	/// <summary>Trap用のアニメーションデータ.</summary>
	private Dictionary<EnTrapMotionId, tk2dSpriteAnimationClip> trapClips = null;

	/// <summary>現在のモーションID.</summary>
	private EnTrapMotionId curMotionId = EnTrapMotionId.Standby;

	/// <summary>現在のモーションID.</summary>
	public EnTrapMotionId CurMotionId
	{
		get { return curMotionId; }
	}

	/// <summary>アニメーター.</summary>
	private tk2dSpriteAnimator animator = null;

	/// <summary>デフォルトアニメーション.</summary>
	private tk2dSpriteAnimationClip defaultClip = null;

	/// <summary>コルーチン実行クラス.</summary>
	private SingleCoroutineUpdater coroutineUpdater = null;

	/// <summary>キャラアップ演出を持っているかどうか.</summary>
	private bool hasWakeupEffect = false;

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// These are the idle order and the raised order used while a wakeup effect is shown; Setup
		// may change the raised order again.
		defaultSortingOrder = 35;
		focusSortingOrder = 63;
	}

	/// <summary>
	/// 破棄時の処理.
	/// </summary>
	protected override void OnDestroy()
	{
		// trapClips stays null if Setup never ran, so the loop is skipped.
		if( this.trapClips != null )
		{
			foreach( var clip in this.trapClips.Values )
			{
				SpriteAnimLoadModel.DestroyClip( clip );
			}
		}
		this.trapClips = null;
		this.animator = null;

		SpriteAnimLoadModel.DestroyClip( this.defaultClip );
		this.defaultClip = null;

		this.coroutineUpdater = null;

		base.OnDestroy();
	}

	/// <summary>
	/// Obstacleの設定.
	/// </summary>
	/// <param name="obstacleMaster"></param>
	public void Setup( ObstacleMasterModel obstacleMaster )
	{
		// Setup creates the updater, so IsBusy, Step and the Trap methods would hit a null updater
		// without it.
		this.coroutineUpdater = new SingleCoroutineUpdater();

		this.animator = this.bodySprite.gameObject.AddComponent<tk2dSpriteAnimator>();
		// defaultClip is built from the sprite shown before any collection switch and serves as
		// the fallback clip.
		this.defaultClip = CreateSingleSpriteAnimationClip( this.bodySprite.GetCurrentSpriteDef().name, this.bodySprite.Collection );
		var clip = CreateSingleSpriteAnimationClip( obstacleMaster.obstacleImage, this.bodySprite.Collection );

		this.trapClips = new Dictionary<EnTrapMotionId, tk2dSpriteAnimationClip>();
		// All three motions share one clip, so changing motion does not change the image.
		this.trapClips[ EnTrapMotionId.Standby ] = clip;
		this.trapClips[ EnTrapMotionId.Start ] = clip;
		this.trapClips[ EnTrapMotionId.Active ] = clip;
		this.hasWakeupEffect = true;
		this.focusSortingOrder = 63;//トーチとかの上に出そうね.

		this.PlayMotion( EnTrapMotionId.Standby );
	}

	/// <summary>
	/// Trapの設定.
	/// </summary>
	/// <param name="trapMaster"></param>
	public void Setup( TrapMasterModel trapMaster )
	{
		this.coroutineUpdater = new SingleCoroutineUpdater();

		this.animator = this.bodySprite.gameObject.AddComponent<tk2dSpriteAnimator>();
		this.defaultClip = CreateSingleSpriteAnimationClip( this.bodySprite.GetCurrentSpriteDef().name, this.bodySprite.Collection );

		var trapImageName = trapMaster.trapImageName;
		// Only a name that begins with "trap_" loads a multi-clip set from an asset bundle; any
		// other name becomes a single-sprite clip.
		if( trapImageName.IndexOf( "trap_" ) == 0 )
		{
			var spriteCollectionName = trapImageName + "_SpriteCollection";
			var clipsFilePath = trapImageName + "_clips.json";

			// This switches the body sprite to the bundle's collection, so sc below is that
			// collection.
			BundleSpriteSwitcher.AddComponentTo( this.bodySprite ).SwitchJust( spriteCollectionName, string.Empty );
			var sc = this.bodySprite.Collection;
			var ta = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetOrNull<TextAsset>( clipsFilePath );
			var clips = SpriteAnimLoadModel.CreateClips( ta, sc );
			// The JSON text asset is released once its clips are parsed.
			SingletonMonoBehaviour<AssetBundleManager>.Instance.Unload<TextAsset>( ref ta );

			this.trapClips = new Dictionary<EnTrapMotionId, tk2dSpriteAnimationClip>();

			// A missing standby or active clip falls back to defaultClip, and a missing start clip
			// falls back to standby; for example, if the JSON holds only the standby clip, Start
			// reuses it and Active shows defaultClip.
			var standby = clips.GetOrNullWithAssert( trapImageName + "_standby" ) ?? this.defaultClip;
			var active = clips.getOrNull( trapImageName + "_active" ) ?? this.defaultClip;
			this.trapClips[ EnTrapMotionId.Standby ] = standby;
			this.trapClips[ EnTrapMotionId.Start ] = clips.GetOrWithAssert( trapImageName + "_start", standby );
			this.trapClips[ EnTrapMotionId.Active ] = active;
		}
		else
		{
			var clip = CreateSingleSpriteAnimationClip( trapImageName, this.bodySprite.Collection );
			this.trapClips = new Dictionary<EnTrapMotionId, tk2dSpriteAnimationClip>();
			this.trapClips[ EnTrapMotionId.Standby ] = clip;
			this.trapClips[ EnTrapMotionId.Start ] = clip;
			this.trapClips[ EnTrapMotionId.Active ] = clip;
		}

		//---------------------------------------.

		switch( trapImageName )
		{
			// These images skip the wakeup and standby effects entirely.
			case "trap_006":
			case "treasure_01":
			case "treasure_02":
			case "treasure_03":
				this.hasWakeupEffect = false;
				break;

			default:
				this.hasWakeupEffect = true;
				break;
		}

		// トーチとかの下に出そう.
		switch( trapImageName )
		{
			case "trap_006":
				// 35 equals the default sorting order set in Awake, so the wakeup effect does not
				// raise this trap.
				this.focusSortingOrder = 35;
				break;

			default:
				this.focusSortingOrder = 63;
				break;
		}


		this.PlayMotion( EnTrapMotionId.Standby );
	}

	/// <summary>処理中.</summary>
	public bool IsBusy { get { return !this.coroutineUpdater.IsEnd; } }

	/// <summary>
	/// トラップ起動.
	/// </summary>
	public void TrapWakeup( bool isFastWakeup )
	{
		// キャラアップ演出必須じゃない場合はやらない.
		if( !this.hasWakeupEffect)
		{
			return;
		}

		if( isFastWakeup )
		{
			// The fast path shows the piece at once, with no blinking.
			this.coroutineUpdater.StartCoroutine( Routine_TrapWakeupFast() );
		}
		else
		{
			this.coroutineUpdater.StartCoroutine( Routine_TrapWakeup() );
		}
	}

	/// <summary>
	/// 攻撃アニメ開始.
	/// </summary>
	public void TrapAttack()
	{
		this.coroutineUpdater.StartCoroutine( Routine_TrapAttack() );
	}

	/// <summary>
	/// トラップ解除.
	/// </summary>
	public void TrapEnd()
	{
		this.coroutineUpdater.StartCoroutine( Routine_TrapEnd() );
	}

	/// <summary>
	/// 待機解除.
	/// </summary>
	public void TrapStandby()
	{
		// キャラアップ演出必須じゃない場合はやらない.
		if( !this.hasWakeupEffect )
		{
			return;
		}

		this.coroutineUpdater.StartCoroutine( Routine_TrapStandby() );
	}

	/// <summary>
	/// トラップ起動してる.
	/// </summary>
	public void TrapActive()
	{
		this.PlayMotion( EnTrapMotionId.Active );
	}

	/// <summary>
	/// トラップ攻撃アニメ実行.
	/// </summary>
	private IEnumerator Routine_TrapAttack()
	{
		this.PlayMotion( EnTrapMotionId.Start );

		// The routine ends only once the animator stops playing the Start clip, so IsBusy stays
		// true until then.
		while( this.animator.Playing )
		{
			yield return null;
		}
	}

	/// <summary>
	/// 即時起動.
	/// </summary>
	private IEnumerator Routine_TrapWakeupFast()
	{
		this.SortingOrder = this.focusSortingOrder;
		this.SetRender( EnRenderTargets.Root, true );
		this.PlayMotion( EnTrapMotionId.Start );
		// Stopping right after Play shows the Start motion without letting it run on.
		this.animator.Stop();
		this.SetRender( EnRenderTargets.Root, true );
		yield break;
	}

	/// <summary>
	/// トラップ起動演出.
	/// </summary>
	private IEnumerator Routine_TrapWakeup()
	{
		this.SortingOrder = this.focusSortingOrder;
		this.SetRender( EnRenderTargets.Root, true );

		this.PlayMotion( EnTrapMotionId.Start );
		this.animator.Stop();

		// キャラアップから起動.
		for( int i = 0; i < 8; i++ )
		{
			// Even steps show the piece and odd steps hide it, so 8 steps make four blinks, each
			// step waiting SecToFxFrame(0.03f).
			this.SetRender( EnRenderTargets.Root, ( i & 1 ) == 0 );

			yield return IngameHelper.SecToFxFrame( 0.03f );
		}

		this.SetRender( EnRenderTargets.Root, true );
	}

	/// <summary>
	/// トラップ解除演出.
	/// </summary>
	private IEnumerator Routine_TrapEnd()
	{
		for( int i = 0; i < 8; i++ )
		{
			this.SetRender( EnRenderTargets.Root, ( i & 1 ) == 0 );

			yield return IngameHelper.SecToFxFrame( 0.05f );
		}

		// After blinking, the piece is left hidden and back at the idle sorting order.
		this.SetRender( EnRenderTargets.Root, false );
		this.SortingOrder = defaultSortingOrder;
	}

	/// <summary>
	/// 待機解除演出.
	/// </summary>
	private IEnumerator Routine_TrapStandby()
	{
		for( int i = 0; i < 8; i++ )
		{
			this.SetRender( EnRenderTargets.Root, ( i & 1 ) == 0 );

			yield return IngameHelper.SecToFxFrame( 0.05f );
		}

		this.SetRender( EnRenderTargets.Root, true );
		// This sets the body sprite's order directly rather than the piece's SortingOrder
		// property.
		bodySprite.SortingOrder = defaultSortingOrder;

		this.PlayMotion( EnTrapMotionId.Standby );
	}

	/// <summary>
	/// モーション再生.
	/// </summary>
	public void PlayMotion( EnTrapMotionId motionId )
	{
		this.curMotionId = motionId;
		// All three IDs are filled by Setup; a null clip still updates curMotionId but leaves the
		// animator untouched.
		var clip = this.trapClips[ motionId ];
		if( clip != null )
		{
			this.animator.Play( clip );
		}
	}

	/// <summary>
	/// 動く.
	/// </summary>
	public override void Step()
	{
		// Trap routines advance only here, one step per call.
		this.coroutineUpdater.UpdateCoroutine();
	}
}
