/*
 * Holds the runtime state of one room in a stage: grid bounds, image and arrange data, enemy and
 * obstacle ids, flags, and story triggers. The constructor starts the room in StateReady with
 * empty lists and houseIndex -1. Write and Read copy a subset of fields to and from an
 * IngameProgress.Room for saving and restoring progress. Grid rects, images, story triggers and
 * the boss and start flags are not carried by either method.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameRoom
{
	/// <summary>
	/// Values stored in state. The constructor assigns 1, which is StateReady.
	/// </summary>
	public const int StateReady = 1;

	public const int StateBattle = 2;

	public const int StateComplete = 3;

	public const int StateBossBattle = 4;

	public int stageRoomId;

	public int roomId;

	public RectI insideGridRect;

	public RectI outsideGridRect;

	public Vector2I? startGridPos;

	public IngameTileImage image;

	public IngameArrangeImage arrange;

	public List<Vector2I> removeList;

	public List<int> enemyIds;

	public List<int> obstacleIds;

	public int state;

	public bool isStart;

	public bool isSafety;

	/// <summary>
	/// -1 means the room is not a house; IsHouse tests for exactly that value.
	/// </summary>
	public int houseIndex;

	public bool isPreset;

	public bool isClosable;

	public bool hasBoss;

	public bool isBossRoom;

	public bool isBossClose;

	public IngameStoryTrigger preEnterStory;

	public IngameStoryTrigger enterStory;

	public IngameStoryTrigger exitStory;

	public IngameStoryTrigger openStory;

	public QuestIngameConcepts.RoomModel ConceptRoom;

	/// <summary>
	/// How the party is shown arriving here; Concentrate plays the unit start effect.
	/// </summary>
	public IngameState.RoomLocationEffectType locationEffectType;

	public bool IsRoomFuncStarted
	{
		get;
		set;
	}

	public IngameRoom()
	{
		this.state = 1;
		this.enemyIds = new List<int>();
		this.obstacleIds = new List<int>();
		this.removeList = new List<Vector2I>();
		this.isStart = false;
		this.isSafety = false;
		this.houseIndex = -1;
		this.isClosable = false;
		this.isPreset = false;
		this.IsRoomFuncStarted = false;
	}

	public int CloseBgmId
	{
		get
		{
			// Chooses between two BGM ids depending only on isBossRoom.
			return ( !this.isBossRoom ) ? 1008 : 1010;
		}
	}

	public bool IsHouse
	{
		get
		{
			return this.houseIndex != -1;
		}
	}

	public void Write( IngameProgress.Room baseModel )
	{
		IngameRoom ingameRoom = this;
		baseModel.stageRoomId = ingameRoom.stageRoomId;
		baseModel.state = ingameRoom.state;
		baseModel.isClosable = ingameRoom.isClosable;
		baseModel.isRoomFuncStarted = ingameRoom.IsRoomFuncStarted;
		// The destination lists are passed by reference value, so CopyFrom fills the model's own
		// list objects and the fields keep pointing at the same instances.
		ListHelper.CopyFrom<int>( baseModel.enemyIds, ingameRoom.enemyIds );
		ListHelper.CopyFrom<int>( baseModel.obstacleIds, ingameRoom.obstacleIds );
	}

	public void Read( IngameProgress.Room baseModel )
	{
		IngameRoom ingameRoom = this;
		ingameRoom.stageRoomId = baseModel.stageRoomId;
		ingameRoom.state = baseModel.state;
		ingameRoom.isClosable = baseModel.isClosable;
		ingameRoom.IsRoomFuncStarted = baseModel.isRoomFuncStarted;
		// Restores into this room's existing lists, which the constructor guarantees are non-null.
		ListHelper.CopyFrom<int>( ingameRoom.enemyIds, baseModel.enemyIds );
		ListHelper.CopyFrom<int>( ingameRoom.obstacleIds, baseModel.obstacleIds );
	}
}
