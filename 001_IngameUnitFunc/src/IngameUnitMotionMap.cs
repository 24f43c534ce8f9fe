/*
 * Builds a unit's motion table by id from a tk2d sprite collection, finding each direction's
 * frames by probing sprite names until one is missing. Motion 2 loops at 0.2 s per frame, 3 plays
 * once at 0.1 s, 5 has one direction and plays once at 0.3 s, and 6 holds the first frame of 2 for
 * each direction. Ids 1 and 4 then fall back to the 2 and 6 objects. Missing -X side directions
 * are mirrored from +X ones, and when the settings turn off 8-direction views the diagonals are
 * collapsed onto the sides.
 */
using System.Collections.Generic;


public class IngameUnitMotionMap
{
	private static IngameUnitMotionMap empty;

	private IDictionary<int,IngameUnitMotion> map = new Dictionary<int,IngameUnitMotion>();


	public IngameUnitMotionMap()
	{
	}

	/// <summary>
	/// A lazily built shared map whose six ids all point to the shared IngameUnitMotion.Empty.
	/// </summary>
	public static IngameUnitMotionMap Empty {
		get{
			if (empty == null) {
				empty = new IngameUnitMotionMap();
				empty.map[1] = IngameUnitMotion.Empty;
				empty.map[2] = IngameUnitMotion.Empty;
				empty.map[3] = IngameUnitMotion.Empty;
				empty.map[4] = IngameUnitMotion.Empty;
				empty.map[5] = IngameUnitMotion.Empty;
				empty.map[6] = IngameUnitMotion.Empty;
			}
			return empty;
		}
	}

	public IngameUnitMotion GetMotion(int id)
	{
		return DictionaryExtentions.GetOrNullWithAssert<int,IngameUnitMotion>(this.map, id, string.Empty);
	}

	public IngameUnitMotion motionIdleNormal {
		get {
			return this.GetMotion(1);
		}
	}

	public IngameUnitMotion motionRun {
		get {
			return this.GetMotion(2);
		}
	}

	public IngameUnitMotion motionAttack {
		get {
			return this.GetMotion(3);
		}
	}

	public IngameUnitMotion motionDamage {
		get {
			return this.GetMotion(4);
		}
	}

	public IngameUnitMotion motionHappy {
		get {
			return this.GetMotion(5);
		}
	}

	public IngameUnitMotion motionIdleStop {
		get {
			return this.GetMotion(6);
		}
	}

	public static IngameUnitMotionMap Create(int imageId, tk2dSpriteCollectionData spd)
	{
		IngameUnitMotionMap mapIns = new IngameUnitMotionMap();
		IDictionary<int,IngameUnitMotion> map = mapIns.map;
		bool is4Dir = !SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameIsEnable8DirUnitView;
		// Without a collection, the one for image id 9999 is loaded, and frames are named by that
		// id as well.
		if (spd == null) {
			imageId = 9999;
			spd = ResourceHelper.LoadUnitCharaSpriteCollectionData(imageId);
		}
		string unitStringId = ResourceHelper.GetUnitStringId(imageId);
		int motionType = 2;
		{
			IngameUnitMotion motion = new IngameUnitMotion();
			motion.motionItems = new IngameUnitMotionItem[8];
			for (int dirId = 1; dirId <= 8; dirId++) {
				List<string> frameNames = new List<string>();
				int frameId = 1;
				// Frames are numbered from 01 and probing stops at the first absent name, so a gap
				// hides later frames; a direction with no frames stays null until padding fills
				// it.
				while (true) {
					string frameName = GetMotionFrameName(unitStringId, motionType, dirId, frameId);
					bool frameExists = spd.GetSpriteIdByName(frameName, -1) != -1;
					if (!frameExists) {
						break;
					}
					frameNames.Add(frameName);
					frameId++;
				}
				if (0 < frameNames.Count) {
					IngameUnitMotionItem item = new IngameUnitMotionItem();
					item.animName = GetMotionItemName(unitStringId, motionType, dirId);
					item.spritesNames = frameNames.ToArray();
					item.frameSec = 0.2f;
					motion.motionItems[dirId - 1] = item;
				}
			}
			PadLeftItems(motion);
			if (is4Dir) {
				Convert4Dir(motion);
			}
			map[motionType] = motion;
		}
		motionType = 3;
		{
			IngameUnitMotion motion = new IngameUnitMotion();
			motion.motionItems = new IngameUnitMotionItem[8];
			for (int dirId = 1; dirId <= 8; dirId++) {
				List<string> frameNames = new List<string>();
				int frameId = 1;
				while (true) {
					string frameName = GetMotionFrameName(unitStringId, motionType, dirId, frameId);
					bool frameExists = spd.GetSpriteIdByName(frameName, -1) != -1;
					if (!frameExists) {
						break;
					}
					frameNames.Add(frameName);
					frameId++;
				}
				if (0 < frameNames.Count) {
					IngameUnitMotionItem item = new IngameUnitMotionItem();
					item.animName = GetMotionItemName(unitStringId, motionType, dirId);
					// Short one-shot sequences are stretched to four frames: [a,b] becomes a,a,b,b
					// and [a,b,c] becomes a,a,b,c, which lasts 0.4 s at 0.1 s per frame.
					switch (frameNames.Count) {
					case 2:
						item.spritesNames = new string[] {
							frameNames[0], frameNames[0], frameNames[1], frameNames[1]
						};
						break;
					case 3:
						item.spritesNames = new string[] {
							frameNames[0], frameNames[0], frameNames[1], frameNames[2]
						};
						break;
					default:
						item.spritesNames = frameNames.ToArray();
						break;
					}
					item.frameSec = 0.1f;
					item.isOneShot = true;
					motion.motionItems[dirId - 1] = item;
				}
			}
			PadLeftItems(motion);
			if (is4Dir) {
				Convert4Dir(motion);
			}
			map[motionType] = motion;
		}
		motionType = 5;
		{
			IngameUnitMotion motion = new IngameUnitMotion();
			// With one slot, GetMotionItemIndex returns 0 for any direction, since its single
			// sector spans 360 degrees.
			motion.motionItems = new IngameUnitMotionItem[1];
			for (int dirId = 1; dirId <= 1; dirId++) {
				List<string> frameNames = new List<string>();
				int frameId = 1;
				while (true) {
					string frameName = GetMotionFrameName(unitStringId, motionType, dirId, frameId);
					bool frameExists = spd.GetSpriteIdByName(frameName, -1) != -1;
					if (!frameExists) {
						break;
					}
					frameNames.Add(frameName);
					frameId++;
				}
				if (0 < frameNames.Count) {
					IngameUnitMotionItem item = new IngameUnitMotionItem();
					item.animName = GetMotionItemName(unitStringId, motionType, dirId);
					// Two frames alternate three times, a,b,a,b,a,b, lasting 1.8 s at 0.3 s per
					// frame.
					switch (frameNames.Count) {
					case 2:
						item.spritesNames = new string[] {
							frameNames[0], frameNames[1], frameNames[0], frameNames[1], frameNames[0], frameNames[1]
						};
						break;
					default:
						item.spritesNames = frameNames.ToArray();
						break;
					}
					item.frameSec = 0.3f;
					item.isOneShot = true;
					motion.motionItems[dirId - 1] = item;
				}
			}
			map[motionType] = motion;
		}
		{
			// Built from the finished motion 2, so padding and 4-direction collapse are already
			// applied; each clone keeps that item's name and flips but holds only its first frame.
			var defRun = map[2];
			var motion = new IngameUnitMotion();
			motion.motionItems = new IngameUnitMotionItem[8];
			for (int dirId = 1; dirId <= 8; dirId++) {
				var defItem = defRun.motionItems[dirId - 1];
				var defFrameNames = defItem.spritesNames;
				var item = defItem.Clone();
				item.frameSec = 0.1f;
				item.isOneShot = false;
				if (1 <= defFrameNames.Length) {
					item.spritesNames = new string[]{defFrameNames[0]};
				}
				else {
					item.spritesNames = EmptyCollections<string>.Array;
				}
				motion.motionItems[dirId - 1] = item;
			}
			map[6] = motion;
		}

		// No entry 1 or 4 is added above, so 1 becomes the motion 2 object and 4 the motion 6
		// object, as shared instances rather than copies.
		map[1] = DictionaryExtentions.getOrNull<int,IngameUnitMotion>(map, 1) ?? map[2];
		map[4] = DictionaryExtentions.getOrNull<int,IngameUnitMotion>(map, 4) ?? map[6];
		return mapIns;
	}

	private static string GetMotionItemName(string unitStringId, int motionId, int dirId)
	{
		return string.Format("{0}_10_{1:D2}_{2:D2}", unitStringId, motionId, dirId);
	}
	
	/// <summary>
	/// For motion 2, direction 3, frame 1 this gives &lt;id&gt;_10_02_03_01; item names omit the
	/// last part.
	/// </summary>
	public static string GetMotionFrameName(string unitStringId, int motionId, int dirId, int frameId)
	{
		return string.Format("{0}_10_{1:D2}_{2:D2}_{3:D2}", unitStringId, motionId, dirId, frameId);
	}

	/// <summary>
	/// Slot is dirId-1, and slots 1, 2 and 3 cover yaw 45, 90 and 135; slots 7, 6 and 5 are their
	/// mirrors at 315, 270 and 225. An empty mirror slot gets the matching item with flipH set, and
	/// a filled one is kept.
	/// </summary>
	private static void PadLeftItems(IngameUnitMotion motion)
	{
		if (motion.motionItems[3] != null) {
			motion.motionItems[5] = motion.motionItems[5] 
				?? motion.motionItems[3].Fliped(true, false);
		}
		if (motion.motionItems[2] != null) {
			motion.motionItems[6] = motion.motionItems[6] 
				?? motion.motionItems[2].Fliped(true, false);
		}
		if (motion.motionItems[1] != null) {
			motion.motionItems[7] = motion.motionItems[7] 
				?? motion.motionItems[1].Fliped(true, false);
		}
	}

	/// <summary>
	/// Diagonal slots 1 and 3 take slot 2, and 5 and 7 take slot 6, leaving 0 and 4; this runs
	/// after PadLeftItems, so slot 6 may already be a mirrored item.
	/// </summary>
	private static void Convert4Dir(IngameUnitMotion motion)
	{
		motion.motionItems[1] = motion.motionItems[2];
		motion.motionItems[3] = motion.motionItems[2];
		motion.motionItems[5] = motion.motionItems[6];
		motion.motionItems[7] = motion.motionItems[6];
	}
}
