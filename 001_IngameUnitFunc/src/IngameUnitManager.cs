/*
 * Tracks in-game pieces by stage piece id and unit groups by group id, in sorted dictionaries that
 * Create builds through Setup. New ids come from counters in the scene's rule, and those counters
 * are raised past any id given explicitly. Creating a unit registers its controller and spawns its
 * view in the world; registering a group spawns a group view and picks a leader. Step ticks every
 * piece and then frees the flagged ones, dropping a group when its leader goes. The list queries
 * refill reusable buffers, so a returned list changes on the next query that uses the same buffer.
 */
using System.Collections.Generic;


public class IngameUnitManager
{
	private IngameSceneController scene;

	public IDictionary<int,IngameUnitGroup> unitGroups;

	public IDictionary<int,IngamePieceController> pieces;

	public IngameUnitGroup ownUnitGroup;

	/// <summary>
	/// Ids flagged for freeing, gathered and emptied within each FreeFreeables pass.
	/// </summary>
	private List<int> removeList;

	public List<IngamePieceController> counterAttackPieces = new List<IngamePieceController>();
	/// <summary>
	/// Result buffers: GetUnits, GetRoomUnits and SetAnimPause (via GetUnits) all refill allUnits,
	/// so a list returned by one is overwritten by the next; enemyUnits serves only GetEnemyUnits.
	/// </summary>
	private ListPair<IngameUnitPieceController> allUnits = new ListPair<IngameUnitPieceController>();
	private ListPair<IngameUnitPieceController> enemyUnits = new ListPair<IngameUnitPieceController>();


	public IngameUnitManager()
	{
	}

	/// <summary>
	/// Walks the sorted piece dictionary in ascending id order and keeps the pieces that are
	/// IngameUnitPieceController.
	/// </summary>
	public IList<IngameUnitPieceController> GetUnits()
	{
		var dst = allUnits;
		dst.ListW.Clear();
		foreach (IngamePieceController item in (IEnumerable<IngamePieceController>)this.pieces.Values) {
			IngameUnitPieceController unit = item as IngameUnitPieceController;
			if (unit != null) {
				dst.ListW.Add(unit);
			}
		}
		return dst.ListR;
	}

	/// <summary>
	/// Uses its own buffer, so calling it leaves a held GetUnits result unchanged.
	/// </summary>
	public IList<IngameUnitPieceController> GetEnemyUnits()
	{
		var dst = enemyUnits;
		dst.ListW.Clear();
		foreach (IngamePieceController item in (IEnumerable<IngamePieceController>)this.pieces.Values) {
			IngameUnitPieceController unit = item as IngameUnitPieceController;
			if (unit != null && unit.IsEnemySide) {
				dst.ListW.Add(unit);
			}
		}
		return dst.ListR;
	}

	/// <summary>
	/// Setup leaves ownUnitGroup unset, so it must be assigned before this is read.
	/// </summary>
	public IngameUnitPieceController ownUnit {
		get {
			return this.ownUnitGroup.Leader;
		}
	}

	public static IngameUnitManager Create(IngameSceneController _scene)
	{
		IngameUnitManager ingameUnitManager = new IngameUnitManager();
		ingameUnitManager.Setup(_scene);
		return ingameUnitManager;
	}

	/// <summary>
	/// Pre-increments, so with lastStagePieceId at 5 the counter becomes 6 and 6 is returned.
	/// </summary>
	public int CreateStageUnitId()
	{
		IngameSceneController.IngameRule rule;
		return ++(rule = this.scene.rule).lastStagePieceId;
	}

	private void Setup(IngameSceneController _scene)
	{
		this.scene = _scene;
		this.pieces = new SortedDictionary<int,IngamePieceController>();
		this.unitGroups = new SortedDictionary<int,IngameUnitGroup>();
		this.removeList = new List<int>();
	}

	public bool HasPiece(int stagePieceId)
	{
		return this.pieces.ContainsKey(stagePieceId);
	}

	public IngamePieceController GetPiece(int stagePieceId)
	{
		IngamePieceController result = DictionaryExtentions.getOrNull<int,IngamePieceController>(this.pieces, stagePieceId);
		return result;
	}

	public T GetPieceWithAssert<T>(int stagePieceId) where T : IngamePieceController
	{
		IngamePieceController piece = this.GetPiece(stagePieceId);
		if (piece == null) {
			return (T)null;
		}
		T result = piece as T;
		return result;
	}

	public T GetPiece<T>(int stagePieceId) where T : IngamePieceController
	{
		return this.GetPiece(stagePieceId) as T;
	}

	public IngameUnitPieceController GetUnit(int stagePieceId)
	{
		return this.GetPiece<IngameUnitPieceController>(stagePieceId);
	}

	public IngameUnitPieceController GetUnitWithAssert(int stagePieceId)
	{
		return this.GetPieceWithAssert<IngameUnitPieceController>(stagePieceId);
	}

	public IngamePlayerUnitPieceController GetPlayerUnit(int stagePieceId)
	{
		return this.GetPiece<IngamePlayerUnitPieceController>(stagePieceId);
	}

	/// <summary>
	/// The id must name a unit piece; otherwise GetUnit yields null and reading UnitBody throws.
	/// </summary>
	public IngameUnitViewController GetUnitBody(int stagePieceId)
	{
		IngameUnitViewController unitBody = this.GetUnit(stagePieceId).UnitBody;
		return unitBody;
	}

	/// <summary>
	/// Maps each unit's grid position to a room through the scene's stage; refills allUnits,
	/// overwriting any held GetUnits result.
	/// </summary>
	public IList<IngameUnitPieceController> GetRoomUnits(int stageRoomId)
	{
		var dst = allUnits;
		dst.ListW.Clear();
		foreach (IngamePieceController piece in (IEnumerable<IngamePieceController>)this.pieces.Values) {
			IngameUnitPieceController unit = piece as IngameUnitPieceController;
			if (unit == null) {
				continue;
			}
			int unitRoomId = scene.stage.GetStageRoomId(unit.GridPos);
			if (stageRoomId == unitRoomId) {
				dst.ListW.Add(unit);
			}
		}
		return dst.ListR;
	}


	/// <summary>
	/// An id of 0 allocates one; a nonzero id is used as given and lifts the counter, so passing 12
	/// while it is 5 sets it to 12 and the next allocated id is 13. The indexer assignment replaces
	/// any piece already under that id.
	/// </summary>
	public IngameUnitPieceController CreateUnit(PlayerUnitModel playerUnitModel, IngameUnitWorkType ingameWorkType, int stagePieceId)
	{
		IngameUnitPieceController newUnit = IngameUnitPieceController.Create(playerUnitModel, ingameWorkType.GetBattleSideId());
		newUnit.StagePieceId = ((stagePieceId != 0) ? stagePieceId : this.CreateStageUnitId());
		if (newUnit.StagePieceId > this.scene.rule.lastStagePieceId) {
			this.scene.rule.lastStagePieceId = newUnit.StagePieceId;
		}
		newUnit.IngameWorkType = ingameWorkType;
		this.pieces[newUnit.StagePieceId] = newUnit;
		IngameUnitViewController viewController = IngamePieceViewController.CreateUnitView();
		// The view is named unit_<id>, placed in the world, activated and bound before the
		// controller stores its GameObject as BodyObj.
		viewController.name = string.Format("unit_" + newUnit.StagePieceId, new object[0]);
		IngameSceneController.Instance.PutToWorld(viewController.transform);
		viewController.gameObject.SetActive(true);
		viewController.anchorUnitTransform = viewController.transform;
		viewController.SetupForIngame(newUnit);
		newUnit.BodyObj = viewController.gameObject;
		return newUnit;
	}

	/// <summary>
	/// Group id 0 makes RegisterGroup assign the next group id; the new unit is the group's only
	/// member.
	/// </summary>
	public IngameUnitPieceController CreateSoloUnit(PlayerUnitModel playerUnitModel, IngameUnitWorkType ingameWorkType)
	{
		IngameUnitPieceController createdUnit = this.CreateUnit(playerUnitModel, ingameWorkType, stagePieceId: 0);
		int stageUnitGroupId = 0;
		IngameUnitGroup unitGroup = new IngameUnitGroup(stageUnitGroupId, new List<IngameUnitPieceController> {
			createdUnit
		});
		this.RegisterGroup(unitGroup);
		return createdUnit;
	}

	/// <summary>
	/// Removes the piece at once, unlike FreeFreeables, and leaves any group holding the unit in
	/// unitGroups.
	/// </summary>
	public void FreeUnit(IngameUnitPieceController unit)
	{
		this.pieces.Remove(unit.StagePieceId);
		IngameUnitViewController unitBody = unit.UnitBody;
		unitBody.OnFree();
		unitBody.gameObject.SetActive(false);
	}

	/// <summary>
	/// Same rule as piece ids: a nonzero group id is kept and raises lastStageUnitGroupId, while
	/// zero takes the next counter value.
	/// </summary>
	public void RegisterGroup(IngameUnitGroup group)
	{
		if (group.stageUnitGroupId != 0) {
			if (group.stageUnitGroupId > this.scene.rule.lastStageUnitGroupId) {
				this.scene.rule.lastStageUnitGroupId = group.stageUnitGroupId;
			}
		}
		else {
			IngameSceneController.IngameRule rule;
			rule = this.scene.rule;
			int lastStageUnitGroupId = ++rule.lastStageUnitGroupId;
			group.stageUnitGroupId = lastStageUnitGroupId;
		}
		DictionaryExtentions.AddWithAssertUnique<int,IngameUnitGroup>(this.unitGroups, group.stageUnitGroupId, group);
		// A view object named group_<id> is put at local position zero in the world and set up;
		// the leader is picked last, by form index 0.
		IngameUnitGroupView groupView = new UnityEngine.GameObject("group_" + group.stageUnitGroupId).AddComponent<IngameUnitGroupView>();
		this.scene.PutToWorld(groupView.transform);
		groupView.transform.localPosition = UnityEngine.Vector3.zero;
		groupView.Setup(group);
		groupView.OpenPosition();
		group.SetLeaderByFirstFormIndex(0);
	}

	/// <summary>
	/// Pieces step in ascending id order; freeing waits until after the loop because removing from
	/// a dictionary while enumerating its Values makes the enumerator throw.
	/// </summary>
	public void Step()
	{
		foreach (IngamePieceController item in (IEnumerable<IngamePieceController>)this.pieces.Values) {
			item.Step();
		}
		this.FreeFreeables();
	}

	/// <summary>
	/// Always allocates a fresh id and creates no view.
	/// </summary>
	private E CreatePiece<E>() where E : IngamePieceController, new()
	{
		E val = new E();
		int stagePieceId = this.CreateStageUnitId();
		val.IsNeedFree = false;
		val.StagePieceId = stagePieceId;
		this.pieces[val.StagePieceId] = val;
		return val;
	}

	public IngameTrapPieceController CreateTrap(int trapId, int trapLevel)
	{
		IngameTrapPieceController piece = this.CreatePiece<IngameTrapPieceController>();
		piece.Setup(trapId, trapLevel);
		return piece;
	}

	/// <summary>
	/// Same id rule as CreateUnit, but adds through AddWithAssertUnique instead of overwriting by
	/// indexer.
	/// </summary>
	public void RegisterPiece(IngamePieceController piece)
	{
		if (piece.StagePieceId == 0) {
			piece.StagePieceId = this.CreateStageUnitId();
		}
		else {
			this.scene.rule.lastStagePieceId = UnityEngine.Mathf.Max(this.scene.rule.lastStagePieceId, piece.StagePieceId);
		}
		DictionaryExtentions.AddWithAssertUnique<int,IngamePieceController>(this.pieces, piece.StagePieceId, piece);
	}

	/// <summary>
	/// Ids are gathered first and removed afterwards, because the dictionary cannot change during
	/// enumeration. The backward walk frees the highest id first. A freed unit that leads its group
	/// takes that group out of unitGroups before the piece's own Free runs.
	/// </summary>
	public void FreeFreeables()
	{
		foreach (IngamePieceController item in (IEnumerable<IngamePieceController>)this.pieces.Values) {
			if (item.IsNeedFree) {
				this.removeList.Add(item.StagePieceId);
			}
		}
		if (0 < this.removeList.Count) {
			for (int num = this.removeList.Count - 1; 0 <= num; num--) {
				int key = this.removeList[num];
				IngamePieceController pieceController = DictionaryExtentions.GetOrNullWithAssert<int,IngamePieceController>(this.pieces, key, string.Empty);
				if (pieceController != null) {
					this.pieces.Remove(key);
					IngameUnitPieceController unitController = pieceController as IngameUnitPieceController;
					if (unitController != null && unitController.IsGroupLeader) {
						this.unitGroups.Remove(unitController.Group.stageUnitGroupId);
					}
					pieceController.Free();
				}
			}
			this.removeList.Clear();
		}
	}

	/// <summary>
	/// Map objects of the sector (chosen by the own leader) and their config, loaded
	/// when a sector starts.
	/// </summary>
	public UnityEngine.GameObject mapObjectPrefab;
	public UnityEngine.TextAsset mapObjectConfigText;

	public void LoadMapObjectPrefabsAlways(string resourcePath, UnityEngine.TextAsset configText)
	{
		this.mapObjectPrefab = GameObjectHelper.GetPrefab(resourcePath);
		this.mapObjectConfigText = configText;
	}

	/// <summary>
	/// Chara sprite collections by unit id, loaded once each.
	/// </summary>
	public readonly Dictionary<int, tk2dSpriteCollectionData> unitCharaCollections = new Dictionary<int, tk2dSpriteCollectionData>();

	/// <summary>
	/// Ids already cached are skipped; an id whose master lookup yields null is left out and is
	/// retried on a later call. Entries are keyed by unit id but loaded by the master's image id.
	/// </summary>
	public void LoadUnits(IEnumerable<int> unitIds)
	{
		foreach (var unitId in unitIds) {
			if (this.unitCharaCollections.ContainsKey(unitId)) {
				continue;
			}
			var master = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.GetOrNullWithAssert(unitId);
			if (master != null) {
				this.unitCharaCollections[unitId] = IngameUnitViewController.GetCharaPrefab(master.Img.ImageId);
			}
		}
	}

	/// <summary>
	/// The cameras the units' world and screen parts are seen through.
	/// </summary>
	public UnityEngine.Camera unitCamera;
	public UnityEngine.Camera canvasCamera;

	public void SetUnitCameraRefData(UnityEngine.Camera _unitCamera, UnityEngine.Camera _canvasCamera)
	{
		this.unitCamera = _unitCamera;
		this.canvasCamera = _canvasCamera;
	}

	/// <summary>
	/// Goes through GetUnits, so it overwrites the shared allUnits buffer.
	/// </summary>
	public void SetAnimPause(bool isPause)
	{
		foreach (IngameUnitPieceController item in (IEnumerable<IngameUnitPieceController>)GetUnits()) {
			item.UnitBody.IsIdleStop = isPause;
		}
	}

}
