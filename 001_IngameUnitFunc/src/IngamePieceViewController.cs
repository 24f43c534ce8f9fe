/*
 * Drives the sprite view of a board piece: it switches sprites, toggles which renderers draw, and
 * plays a death shrink. Static factories instantiate the piece, trap and unit view prefabs from
 * fixed resource paths. Visibility is held in a flags mask: SetRender edits the mask and
 * RefleshRender applies it to the body and shadow renderers. Subclasses hook in through the
 * virtual Awake, Update, FixedUpdate, Step, Damage and RefleshRender members.
 */
using System;
using System.Collections;
using UnityEngine;

public class IngamePieceViewController : MonoBehaviour
{
	[Flags]
	public enum EnRenderTargets
	{
		/// <summary>
		/// Root acts as a master switch. IsRender requires both the Root bit and the target's own
		/// bit, so clearing Root hides every target while keeping the other bits stored.
		/// </summary>
		Root = 0x1,
		Body = 0x2,
		Shadow = 0x4,
		Icon = 0x8,
		All = 0xF
	}

	[SerializeField]
	public tk2dSprite shadow;

	[SerializeField]
	public tk2dSprite bodySprite;

	public int defaultSortingOrder = 35;

	public int focusSortingOrder = 35;

	private IngamePieceViewController.EnRenderTargets renderTargets = IngamePieceViewController.EnRenderTargets.All;

	private Coroutine routine;

	/// <summary>
	/// Reads and writes the body sprite's sorting order directly; the shadow is not affected.
	/// </summary>
	public int SortingOrder
	{
		get
		{
			return this.bodySprite.SortingOrder;
		}
		set
		{
			this.bodySprite.SortingOrder = value;
		}
	}

	public virtual bool IsEnableDarkColor
	{
		get;
		set;
	}

	public static IngamePieceViewController CreatePieceView()
	{
		IngamePieceViewController prefab = GameObjectHelper.GetPrefab<IngamePieceViewController>( "Prefabs/Scene/Ingame/IngamePieceView" );
		return GameObjectHelper.Instantiate<IngamePieceViewController>( prefab );
	}

	public static IngameTrapPieceViewController CreateTrapPieceView()
	{
		IngameTrapPieceViewController prefab = GameObjectHelper.GetPrefab<IngameTrapPieceViewController>( "Prefabs/Scene/Ingame/IngameTrapPieceView" );
		return GameObjectHelper.Instantiate<IngameTrapPieceViewController>( prefab );
	}

	public static IngameUnitViewController CreateUnitView()
	{
		IngameUnitViewController prefab = GameObjectHelper.GetPrefab<IngameUnitViewController>( "Prefabs/Scene/Ingame/unit_body" );
		return GameObjectHelper.Instantiate<IngameUnitViewController>( prefab );
	}

	public static tk2dSpriteAnimationClip CreateSingleSpriteAnimationClip( string spriteName, tk2dSpriteCollectionData scd )
	{
		// Builds a one-frame clip with Single wrap mode, so an animator can show a static sprite.
		// The frame's sprite id is looked up by name in the given collection.
		tk2dSpriteAnimationClip tk2dSpriteAnimationClip = new tk2dSpriteAnimationClip();
		tk2dSpriteAnimationFrame tk2dSpriteAnimationFrame = new tk2dSpriteAnimationFrame();
		tk2dSpriteAnimationFrame.spriteCollection = scd;
		tk2dSpriteAnimationFrame.spriteId = scd.GetSpriteIdByName( spriteName );
		tk2dSpriteAnimationClip.frames = new tk2dSpriteAnimationFrame[]
		{
			tk2dSpriteAnimationFrame
		};
		tk2dSpriteAnimationClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Single;
		return tk2dSpriteAnimationClip;
	}

	public static void SetSpriteByName( tk2dBaseSprite sprite, string spriteName )
	{
		// IndexOf returning 0 means the name starts with the prefix. Names starting with "piece_"
		// and "item_" each get their own switcher call, and every other name is switched within
		// "ingame_SpriteCollection".
		if( spriteName.IndexOf( "piece_" ) == 0 )
		{
			BundleSpriteSwitcher.AddComponentTo( sprite ).SwitchByPieceSpriteName( spriteName, null );
		}
		else if( spriteName.IndexOf( "item_" ) == 0 )
		{
			BundleSpriteSwitcher.AddComponentTo( sprite ).SwitchByItemSpriteName( spriteName, null );
		}
		else
		{
			BundleSpriteSwitcher.AddComponentTo( sprite ).Switch( "ingame_SpriteCollection", spriteName, null );
		}
	}

	public void SetSpriteByName( string spriteName )
	{
		IngamePieceViewController.SetSpriteByName( this.bodySprite, spriteName );
	}

	/// <summary>
	/// Sets or clears the given bits, then reapplies them straight away. For example, starting from
	/// All (0xF), SetRender(Root, false) leaves 0xE, and IsRender(Body) then returns false even
	/// though the Body bit is still set.
	/// </summary>
	public void SetRender( IngamePieceViewController.EnRenderTargets renderTarget, bool isRender )
	{
		if( isRender )
		{
			this.renderTargets |= renderTarget;
		}
		else
		{
			this.renderTargets &= ~renderTarget;
		}
		this.RefleshRender();
	}

	public virtual void RefleshRender()
	{
		// Body and Shadow are the only flags applied here. The null checks let a view that lacks
		// either sprite still refresh.
		if( this.bodySprite != null )
		{
			this.bodySprite.GetComponent<Renderer>().enabled = this.IsRender( IngamePieceViewController.EnRenderTargets.Body );
		}
		if( this.shadow != null )
		{
			this.shadow.GetComponent<Renderer>().enabled = this.IsRender( IngamePieceViewController.EnRenderTargets.Shadow );
		}
	}

	public bool IsRender( IngamePieceViewController.EnRenderTargets renderTarget )
	{
		return ( this.renderTargets & IngamePieceViewController.EnRenderTargets.Root ) != 0 && ( this.renderTargets & renderTarget ) != 0;
	}

	public virtual void Damage()
	{
	}

	/// <summary>
	/// The coroutine handle is kept in routine. onComplete is called directly at the end of the
	/// coroutine, so it must not be null.
	/// </summary>
	public virtual void Dead( Action onComplete )
	{
		this.routine = base.StartCoroutine( this.Routine_Dead( onComplete ) );
	}

	private IEnumerator Routine_Dead( Action onComplete )
	{
		// Spawns the world effect at the piece's current position before the shrink starts. The
		// 0.5-second wait matches the iTween scale-to-zero time, so onComplete fires once the
		// piece has visually vanished.
		EffectContainer effect = IngameSceneController.Instance.worldEffectManager.CreateWorldEffect( 58, 64 );
		IngameSceneController.Instance.PutToWorld( effect.transform );
		effect.transform.position = base.transform.position;
		iTween.ScaleTo( base.gameObject, iTween.Hash( new object[]
		{
			"time",
			0.5f,
			"scale",
			Vector3.zero
		} ) );
		yield return new WaitForSeconds( 0.5f );
		onComplete();
		yield break;
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
		this.shadow = null;
		this.bodySprite = null;
		this.routine = null;
	}

	protected virtual void Update()
	{
	}

	protected virtual void FixedUpdate()
	{
	}

	public virtual void Step()
	{
	}
}
