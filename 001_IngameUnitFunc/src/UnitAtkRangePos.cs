/*
 * Named grid offsets for attack ranges. Each static instance registers itself in nameMap under its
 * one-character name, and GetByName returns the given default for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;


public class UnitAtkRangePos
{
	UnitAtkRangePos( string _name, Vector2I _v )
	{
		this.name = _name;
		this.v = _v;

		nameMap[this.name] = this;
	}
	// readonlyのせいで即時に値を割り振らないといけないのだが
	// 初期化前に値を割り振ってしまうためnullになる
	static Dictionary<string, UnitAtkRangePos> nameMap = new Dictionary<string, UnitAtkRangePos>(); //DO NOT CLEARこいつは全シーンで共有
	/// <summary>
	/// Static fields initialise in declaration order, so nameMap must stay above these. Up is
	/// (0,-1) and Down is (0,1), so y grows downward.
	/// </summary>
	public static readonly UnitAtkRangePos Center = new UnitAtkRangePos( "@", new Vector2I(0, 0) );
	public static readonly UnitAtkRangePos Up = new UnitAtkRangePos( "^", new Vector2I(0, -1) );
	public static readonly UnitAtkRangePos Right = new UnitAtkRangePos( ">", new Vector2I(1, 0) );
	public static readonly UnitAtkRangePos Down = new UnitAtkRangePos( "v", new Vector2I(0, 1) );
	public static readonly UnitAtkRangePos Left = new UnitAtkRangePos( "<", new Vector2I(-1, 0) );


	
	public static UnitAtkRangePos GetByName( string name, UnitAtkRangePos defaultValue )
	{
		return nameMap.getOr( name, defaultValue );
	}
	
	public string name { get; private set; }
	public Vector2I v { get; private set; }
}
