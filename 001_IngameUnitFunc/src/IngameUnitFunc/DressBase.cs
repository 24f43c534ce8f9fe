//---------------------------------------------------------------------
// Ingame : 着せ替えエフェクトのデータ
//
//---------------------------------------------------------------------

using System;
using System.Collections.Generic;
using System.Linq;
using static UnitFuncConst;

namespace IngameUnitFunc {
	//=========================================
	// 着せ替えのベースデータ
	//=========================================

	[Serializable]
	public class DressBase {
		/// <summary>
		/// Numeric dress type id. Duplication rules, matchers, logs and timing actions all switch
		/// on this value.
		/// </summary>
		public int dressType;
		public bool isIcon = true;//初期値true
		public string stateName = string.Empty;
		/// <summary>
		/// Filled from dressType by GetDuplicationTypeByDressType in Create. Dresser.AddDress reads
		/// it when an equal dress is already active.
		/// </summary>
		public DressDuplicationType duplicationType;
		/// <summary>
		/// Dresser.Undress skips protected dresses. RemoveDress, RemovePanelDress and
		/// RemoveDressForDead do not check this flag.
		/// </summary>
		public bool isProtect = false;
		public bool isSilent  = false;
		public int gainRelationType  = 0;
		public int srcGainValue = 0;
		public int gainValue  = 0;
		public int prmValue  = 0;
		public int prmValue2 = 0;
		public int prmValue3 = 0;
		public int prmValue4 = 0;
		/// <summary>
		/// Selects which Dresser.StepTime calls count this dress down. The value 24 marks a panel
		/// dress (see IsPanelDress).
		/// </summary>
		public int durationType = 0;
		public int durationValue  = 0;
		/// <summary>
		/// Dresser.RemoveDressForDead keeps dresses that have this flag.
		/// </summary>
		public bool isAbility  = false;
		/// <summary>
		/// Set when the dress leaves Dresser.activeDresses. ConsumeRestTime returns early for ended
		/// dresses, so they are never counted twice.
		/// </summary>
		public bool isEnd  = false;
		/// <summary>
		/// Starts equal to durationValue and is decremented by ConsumeRestTime. The dress ends when
		/// it reaches zero or below.
		/// </summary>
		public int restTime  = 0;
		public bool isFirstRefleshEnd;//このdress初回のrefleshParameter再計算済みか

		/// <summary>
		/// Dresser.RemovePanelDress matches on this id to drop only the dresses that came from one
		/// panel.
		/// </summary>
		public int sourcePanelPieceId;//パネル由来なら入れておく

		public DressBase() {}
		
		/// <summary>
		/// Copy constructor used by Dresser.Export and Import to convert between Dress and
		/// DressBase.
		/// </summary>
		public DressBase(DressBase model)
		{
			ImportFromBase (model);
		}

		/// <summary>
		/// Virtual so that a subclass can change how the copy constructor imports a model.
		/// </summary>
		public virtual void ImportFromBase(DressBase model)
		{
			ObjectHelper.ShallowCopyFields (this, model);
		}
	}

	//=========================================
	// 着せ替えクラス
	//=========================================
	public class Dress : DressBase {
		/// <summary>
		/// Dress types the code names (dress type ids).
		/// </summary>
		public enum DressTypes {
			/// <summary>
			/// Takes its value directly from the FuncSubType constant, so it can be compared with
			/// an int dressType after a cast.
			/// </summary>
			ELEM_CHANGE = UnitFuncConst.FuncSubType.DressChangeElem,	// 属性チェンジ
		}

		/// <summary>
		/// Each matcher is a predicate over dressType, used with Dresser.HasDress(Predicate) and
		/// Dresser.Undress. A type can be in several sets: 4004 and 4005 match both
		/// BanAllActMatcher and BanAvoidMatcher, and 4003 matches both BanAvoidMatcher and
		/// BanMoveMatcher.
		/// </summary>
		public static readonly Predicate<Dress> InturnActChangeMatcher = (Dress d) => {
			switch (d.dressType) {
			case 1005:
			case 2005:
				return true;
			default:
				return false;
			}
		};

		public static readonly Predicate<Dress> MoveCntUpMatcher = (Dress d) => {
			switch (d.dressType) {
			case 1010:
				return true;
			default:
				return false;
			}
		};

		public static readonly Predicate<Dress> BanAllActMatcher = (Dress d) => {
			switch (d.dressType) {
			case 4004:
			case 4005:
				return true;
			default:
				return false;
			}
		};

		public static readonly Predicate<Dress> BanAvoidMatcher = (Dress d) => {
			switch (d.dressType) {
			case 4003:
			case 4004:
			case 4005:
				return true;
			default:
				return false;
			}
		};

		public static readonly Predicate<Dress> BanMoveMatcher = (Dress d) => {
			switch (d.dressType) {
			case 4003:
				return true;
			default:
				return false;
			}
		};

		public static readonly Predicate<Dress> BanSActMatcher = (Dress d) => {
			switch (d.dressType) {
			case 4002:
				return true;
			default:
				return false;
			}
		};

		public Dress() {}

		public Dress(DressBase model) : base(model) {}

		/// <summary>
		/// Lock types are refused when already present, Overload types stack beside existing ones,
		/// and Override types replace them. The listed ids are checked first. Any other id is
		/// Overload if it falls in the avoid-probability, damage-revision or element-revision
		/// ranges tested by DressType, and Override otherwise.
		/// </summary>
		public static DressDuplicationType GetDuplicationTypeByDressType(int dressType)
		{
			switch( dressType )
			{
			case 5001:
				return DressDuplicationType.Lock;

			case 1001:
			case 1002:
			case 1003:
			case 1004:
			case 2001:
			case 2002:
			case 2003:
			case 2004:
				return DressDuplicationType.Overload;

			case 1005:
			case 1006:
			case 1007:
			case 1008:
			case 1009:
			case 1010:
			case 1011:
			case 1012:
			case 1013:
			case 1014:
			case 2005:
			case 2011:
			case 2012:
			case 2013:
			case 3001:
			case 3003:
			case 3004:
			case 3005:
			case 3006:
			case 3007:
			case 4001:
			case 4002:
			case 4003:
			case 4004:
			case 4005:
			case 4009:
			case 4012:
			case 4013:
			case 4014:
			case 5002:
				return DressDuplicationType.Override;

			default:
				if (DressType.IsDressAvoidProbUp (dressType) || DressType.IsDressAvoidProbDown (dressType)) {
					return DressDuplicationType.Overload;
				
				} else if (DressType.IsDamageRevUp (dressType) || DressType.IsDamageRevDown (dressType)) {
					return DressDuplicationType.Overload;

				} else if (DressType.IsElemRevUp (dressType) || DressType.IsElemRevDown (dressType)) {
					return DressDuplicationType.Overload;

				} else {
					return DressDuplicationType.Override;
				}
			}
		}

		/// <summary>
		/// Returns true only for the four listed types. Every other id returns false.
		/// </summary>
		public static bool IsGroupDress(int dressType)
		{
			switch( dressType )
			{
			case 1006:
			case 3003:
			case 3005:
			case 4009:
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fills the generic Create from the model's sub type, gain settings, first four params and
		/// duration. A panel dress (durationType 24) also records actorPieceId, so RemovePanelDress
		/// can remove it later by panel.
		/// </summary>
		public static Dress Create(int actorPieceId, IUnitFuncModel unitFuncModel, int gainValue, bool isAbility)
		{
			Dress dress = Dress.Create(
				unitFuncModel.FuncSubType,
				unitFuncModel.GainRelationType,
				unitFuncModel.Gain,
				gainValue,
				unitFuncModel.GetPrm (0),
				unitFuncModel.GetPrm (1),
				unitFuncModel.GetPrm (2),
				unitFuncModel.GetPrm (3),
				unitFuncModel.DressDurationType,
				unitFuncModel.DressDurationValue,
				isAbility
			);

			if (dress.IsPanelDress) {
				dress.sourcePanelPieceId = actorPieceId;
			}
			return dress;
		}

		/// <summary>
		/// A dress made by the game itself rather than by a func: relationMid is its gain, and it
		/// lasts until it is removed.
		/// </summary>
		public static Dress Create(int _dressType, int _gainRelationType, int relationMid)
		{
			// Source gain and current gain both get relationMid, and all params are zero. Because
			// it is not an ability, isProtect and isSilent end up false unless the type is 5001.
			return Create(_dressType, _gainRelationType, relationMid, relationMid, 0, 0, 0, 0,
				UnitFuncConst.DressDurationType.Infinity, 0, false);
		}

		public static Dress Create(int _dressType, int _gainRelationType, int _srcGainValue, int _gainValue, int _prmValue, int _prmValue2, int _prmValue3, int _prmValue4,
								int _dressDurationType, int _dressDurationValue, bool _isAbility)
		{
			//ターンにバリエーションがあるもの(ターン経過時のタイミングによって効果時間が1増える要素)
			//判定は、この数値調整しているときか、
			//そのもの情報(t0 or t9)があれば可能
			switch (_dressDurationType) {
			// Duration types 11 and 12 get one extra unit. For example, durationValue 3 becomes 4,
			// and restTime below starts from that adjusted value.
			case 11:
			case 12:
				_dressDurationValue += 1;
				break;
			}

			var dress = new Dress();
			dress.dressType = _dressType;
			dress.gainRelationType = _gainRelationType;
			dress.srcGainValue = _srcGainValue;
			dress.gainValue = _gainValue;
			dress.prmValue = _prmValue;
			dress.prmValue2 = _prmValue2;
			dress.prmValue3 = _prmValue3;
			dress.prmValue4 = _prmValue4;
			dress.durationType = _dressDurationType;
			dress.durationValue = _dressDurationValue;
			// The display name from DressType may be empty. GetDressLog and RemoveDressLog test
			// for empty to choose between a named and a nameless text.
			dress.stateName = DressType.GetDressTypeName (_dressType);

			var rtn = dress;

			// Type 5001 is always protected, never silent and never an ability, whatever
			// _isAbility says. Every other type copies _isAbility into all three flags.
			switch (rtn.dressType) {
			case 5001:
				rtn.isProtect = true;
				rtn.isSilent = false;
				rtn.isAbility = false;
				break;
			default:
				rtn.isProtect = _isAbility;
				rtn.isSilent = _isAbility;
				// 昔の物は設定がやや雑でisAbilityにgameのみの値が入りこんでいる場合があるため、ここでgame側に修正する
				rtn.isAbility = _isAbility;
				break;
			}

			rtn.duplicationType = GetDuplicationTypeByDressType( rtn.dressType );

			// Starts at the possibly adjusted duration. Dresser.ConsumeRestTime counts it down.
			rtn.restTime = rtn.durationValue;

			return rtn;
		}

		public static DamageShape GetDamageTypeFromDressType(int dressType)
		{
			if (DressType.IsDamageRevUp (dressType)) {
				// The shape is the offset from the range base. If IsDamageRevUp accepts 1103, the
				// result is (DamageShape)3. A type in neither range gives None.
				return (DamageShape)(dressType - 1100);
			} else if (DressType.IsDamageRevDown (dressType)) {
				return (DamageShape)(dressType - 2100);
			}

			return DamageShape.None;
		}

		public static Types.ElementType GetElementTypeFromDressType(int dressType)
		{
			if (DressType.IsElemRevUp (dressType)) {
				// Uses the same offset scheme as the damage types: an up type 1203 would give
				// (ElementType)3. A type outside both ranges gives Undef.
				return (Types.ElementType)(dressType - 1200);
			} else if (DressType.IsElemRevDown (dressType)) {
				return (Types.ElementType)(dressType - 2200);
			}

			return Types.ElementType.Undef;
		}

		public bool IsPanelDress
		{
			// Panel dresses are skipped by StepTime and by Undress. RemovePanelDress removes them
			// by source panel id.
			get { return durationType == 24; }
		}

		/**
		 *  ログに出力する着せ替え文章を取得.
		 */
		public static string GetDressLog(Dress dress, IngameUnitPieceController unit)
		{
			string msg = string.Empty;
			// Branch order decides the text: HP/AP-rate parameter types first, then 1014, other
			// parameter changes, 4014, any named type, 5002, and finally a generic text. So 5002
			// only gets its level text when its type name is empty.
			var isDisplayedDress = DressType.GetDressTypeName (dress.dressType) != string.Empty;
			var isChangeElem = dress.dressType == 4014;
			var isProtectByHpRate = dress.dressType == 5002;
			var isResultSkillEscape = dress.dressType == 1014;

			//部位破壊ログ追加
			if (DressType.IsParamChangeByHpOrApRate (dress.dressType))
			{
				//部位破壊
				string partName = DressType.GetChangeParamName (dress);//部位名
				//部位破壊の場合は変更後に名称残らないとだめ
				if (dress.dressType == 1012)
				{
					msg = string.Format( TextHelper.Get(15144), unit.RichName, partName );
				}
				else if (dress.dressType == 1013)
				{
					msg = string.Format( TextHelper.Get(15145), unit.RichName, partName );
				}
				else if (dress.dressType == 2012)
				{
					msg = string.Format( TextHelper.Get(15146), unit.RichName, partName );
				}
				else if (dress.dressType == 2013)
				{
					msg = string.Format( TextHelper.Get(15147), unit.RichName, partName );
				}
			}
			else if (isResultSkillEscape)
			{
				//逃走神補正
				string partName = DressType.GetChangeParamName (dress);//部位名
				msg = string.Format (TextHelper.Get (15156), unit.RichName, partName);
			}
			else if (DressType.IsParamChange (dress.dressType)) {
				//パラメータ変動
				string msgType = GetChangeParamLog(unit, dress);//パラメータ変動(バフ・デバフ)による差分
				// The format text from GetChangeParamLog takes the unit name and the parameter
				// name as its two arguments. An empty format gives an empty message.
				msg = string.Format( msgType, unit.RichName, DressType.GetChangeParamName (dress));
				//msgは英語環境に対応するためパラメーター変更を変数2つで表現させる
			}
			else if (isChangeElem)
			{
				//魔法陣属性変更
				msg = GetChangeElemLog (unit, dress.prmValue);
			}
			else if(isDisplayedDress)
			{
				//名称が入ってたら表示
				string stateText = DressType.GetDressTypeName(dress.dressType);
				msg = string.Format(TextHelper.Get(15055), unit.RichName, stateText);
			}
			else if (isProtectByHpRate)
			{
				//防壁LV
				string lvText = string.Empty;
				// prmValue2 values 0, 1 and 2 each pick a level text. Any other value makes the
				// whole log empty.
				switch(dress.prmValue2)
				{
				case 0: lvText = TextHelper.Get(15154); break;
				case 1: lvText = TextHelper.Get(15152); break;
				case 2: lvText = TextHelper.Get(15153); break;
				default: return string.Empty;
				}
				msg = string.Format(lvText, unit.RichName);
			}
			else {
				//付与
				msg = string.Format(TextHelper.Get(15056), unit.RichName);
			}

			return msg;
		}

		/**
		 *  パラメータ変化に関する着せ替えログを取得.
		 */
		private static string GetChangeParamLog(IngameUnitPieceController unit, Dress dress)
		{
			string msg = string.Empty;
			var isUp = DressType.IsParamUp(dress.dressType);
			var isDown = DressType.IsParamDown(dress.dressType);
			// Up types and down types each choose between two texts by whether the unit accepts
			// the change. A type that is neither returns an empty string.
			var canChangeParam = unit.CanChangeParamByDress(dress);

			if (isUp) {
				if (canChangeParam) {
					msg = TextHelper.Get(15051);
				} else {
					msg = TextHelper.Get(15053);
				}

			} else if (isDown) {
				if (canChangeParam) {
					msg = TextHelper.Get(15052);
				} else {
					msg = TextHelper.Get(15054);
				}
			}

			return msg;
		}

		private static string GetChangeElemLog(IngameUnitPieceController unit, int prmValue)
		{
			var msg = string.Empty;
			
			string elemName = string.Empty;
			// prmValue is read as an element. Only the five listed colours produce a log; any
			// other value gives an empty string.
			var elem = ((Types.ElementType)prmValue);
			switch (elem) {
			case Types.ElementType.Red:		elemName = TextHelper.Get(15138); break;
			case Types.ElementType.Blue:		elemName = TextHelper.Get(15139); break;
			case Types.ElementType.Purple:	elemName = TextHelper.Get(15140); break;
			case Types.ElementType.Green:	elemName = TextHelper.Get(15141); break;
			case Types.ElementType.Yellow:	elemName = TextHelper.Get(15142); break;
			default: return string.Empty;
			}

			msg = string.Format (TextHelper.Get(15137), unit.RichName, elemName);

			return msg;
		}

		public override string ToString ()
		{
			return string.Format ("[Dress: dressType={0}, duplicationType={1}, isProtect={2}, gainRelationType={3}, gainValue={4}, durationType={5}, durationValue={6}, isEnd={7}, restTime={8}]",
				this.dressType, this.duplicationType, this.isProtect, this.gainRelationType, this.gainValue, this.durationType, this.durationValue, this.isEnd, this.restTime);
		}
	}

	//=========================================
	// 着せ替えを制御するクラス
	//=========================================
	public class Dresser {
		/// <summary>
		/// Dresses currently on the owner, in the order they were added. Removal loops run
		/// backwards so that RemoveAt does not skip entries.
		/// </summary>
		public List<Dress> activeDresses { get; private set; }
		/// <summary>
		/// Set by the factory to refresh the owner's parameters. It is called through OnDressChange
		/// after the list changes.
		/// </summary>
		private Action<Dresser> DressChangeHandler { get; set; }
		private IngameSceneController scene;
		private Func<string> getOwnerRichName;
		private Func<int> getOwnerStagePieceId;

		/// <summary>
		/// Private so that instances come only from the factories, which bind the owner callbacks.
		/// The scene singleton is captured here, so it must exist when a Dresser is built.
		/// </summary>
		private Dresser () {
			activeDresses = new List<Dress>();
			scene = IngameSceneController.Instance;
		}

		public static Dresser CreateForUnit(IngamePieceController unit)
		{
			var instance = new Dresser ();
			// The owner's name and id are read through lambdas at each use, not copied at
			// creation.
			instance.getOwnerRichName = () => unit.RichName;
			instance.getOwnerStagePieceId = () => unit.StagePieceId;
			instance.DressChangeHandler = d => unit.RefleshParameters ();
			return instance;
		}

		public static Dresser CreateForUnitGroup(IngameUnitGroup unitGroup)
		{
			var instance = new Dresser ();
			// For a group, the leader is looked up on every call, so later logs and clip events
			// follow a changed leader.
			instance.getOwnerRichName = () => unitGroup.Leader.RichName;
			instance.getOwnerStagePieceId = () => unitGroup.Leader.StagePieceId;
			instance.DressChangeHandler = d => unitGroup.RefleshParameters ();
			return instance;
		}

		private void OnDressChange () {
			if(DressChangeHandler != null) DressChangeHandler(this);
		}

		/// <summary>
		/// Matches on type and duplication type together. AddDress uses this to detect an equal
		/// dress.
		/// </summary>
		public bool HasDress (int dressType, DressDuplicationType dressDuplicationType)
		{
			for (var i = 0; i < activeDresses.Count; ++i) {
				var d = activeDresses [i];
				if (d.dressType == dressType && d.duplicationType == dressDuplicationType) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first dress of the type in list order, or null if there is none. Overload
		/// types can have several entries.
		/// </summary>
		public Dress GetOrNull (int dressType)
		{
			for (var i = 0; i < activeDresses.Count; ++i) {
				var d = activeDresses [i];
				if (d.dressType == dressType) {
					return d;
				}
			}
			return null;
		}

		public bool HasDress (int dressType)
		{
			return GetOrNull (dressType) != null;
		}

		public bool HasDress(Predicate<Dress> matcher)
		{
			for (var i = 0; i < activeDresses.Count; ++i) {
				var d = activeDresses [i];
				if (matcher(d)) {
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Ends and removes every non-ability dress and runs its timing action. It adds no clip
		/// event or log and does not notify the owner. RemoveTimingAction does nothing for a dead
		/// or missing unit.
		/// </summary>
		public void RemoveDressForDead ()
		{
			for (int i = activeDresses.Count - 1; i >= 0; --i) {
				var dress = activeDresses [i];
				if (dress.isAbility) {
					continue;
				}
				dress.isEnd = true;
				activeDresses.RemoveAt (i);
				RemoveTimingAction(dress.dressType, getOwnerStagePieceId());
			}
		}

		/// <summary>
		/// Removes matching dresses except protected and panel ones, adding a remove clip event for
		/// each but no log. The owner is notified once, only when asked and only if something was
		/// removed.
		/// </summary>
		public void Undress(Predicate<Dress> matacher, bool isNeedNotify)
		{
			int removeCnt = 0;
			for (int i = activeDresses.Count - 1; i >= 0; --i) {
				var dress = activeDresses [i];
				if (dress.isProtect) continue;
				if (!matacher (dress)) continue;
				if (dress.IsPanelDress) continue;

				dress.isEnd = true;
				scene.AddClipEvent (IngameSequence.BaseClipEvent.CreateRemoveDress (getOwnerStagePieceId(), dress.dressType));
				activeDresses.RemoveAt (i);
				RemoveTimingAction (dress.dressType, getOwnerStagePieceId());
				removeCnt++;
			}

			if (isNeedNotify && 0 < removeCnt) {
				OnDressChange ();
			}
		}

		/// <summary>
		/// Removes every dress of the type, including protected and panel ones, with a clip event
		/// and a log for each. The owner is notified once when isNeedNotify is true and at least
		/// one dress was removed.
		/// </summary>
		public void RemoveDress (int dressType, bool isNeedNotify = true)
		{
			int removeCnt = 0;
			for (int i = activeDresses.Count - 1; i >= 0; --i) {
				var dress = activeDresses [i];
				if (dress.dressType == dressType) {
					dress.isEnd = true;
					scene.AddClipEvent (IngameSequence.BaseClipEvent.CreateRemoveDress (getOwnerStagePieceId(), dress.dressType));
					activeDresses.RemoveAt (i);
					RemoveTimingAction (dress.dressType, getOwnerStagePieceId());
					RemoveDressLog (dress, getOwnerRichName());
					removeCnt++;
				}
			}

			if (isNeedNotify && 0 < removeCnt) {
				OnDressChange ();
			}
		}

		/// <summary>
		/// Removes the dresses that came from one panel, with clip events and logs as RemoveDress
		/// does. It notifies the owner whenever any were removed.
		/// </summary>
		public void RemovePanelDress (int panelPieceId)
		{
			int removeCnt = 0;
			for (int i = activeDresses.Count - 1; i >= 0; --i) {
				var dress = activeDresses [i];
				if (dress.IsPanelDress && dress.sourcePanelPieceId == panelPieceId) {
					dress.isEnd = true;
					scene.AddClipEvent (IngameSequence.BaseClipEvent.CreateRemoveDress (getOwnerStagePieceId(), dress.dressType));
					activeDresses.RemoveAt (i);
					RemoveTimingAction (dress.dressType, getOwnerStagePieceId());
					RemoveDressLog (dress, getOwnerRichName());
					removeCnt++;
				}
			}

			if (0 < removeCnt) {
				OnDressChange ();
			}
		}

		/// <summary>
		/// With no equal dress (same type and duplication type), the dress is simply added.
		/// Otherwise, Lock keeps the old dress and drops the new one, Overload adds it beside the
		/// old one, and Override filters out that type before adding. The owner is notified in
		/// every case, including Lock.
		/// </summary>
		public virtual DressAddResultType AddDress (Dress dress)
		{
			bool hasDress = HasDress (dress.dressType, dress.duplicationType);
			DressAddResultType r = DressAddResultType.None;

			if (hasDress) {
				switch (dress.duplicationType) {
				case DressDuplicationType.Lock:
					r = DressAddResultType.Lock;
					break;
				case DressDuplicationType.Overload:
					activeDresses.Add (dress);
					r = DressAddResultType.Overload;
					break;
				case DressDuplicationType.Override:
					ListHelper.Filter (activeDresses, (d) => d.dressType != dress.dressType);
					activeDresses.Add (dress);
					r = DressAddResultType.Override;
					break;
				}
			} else {
				activeDresses.Add (dress);
				r = DressAddResultType.Normal;
			}

			OnDressChange ();

			return r;
		}

		/// <summary>
		/// Counts down every non-panel dress of the given duration type. ConsumeRestTime is called
		/// silently and may remove the dress, which is why the loop runs backwards. One
		/// notification follows if any dress ended.
		/// </summary>
		public virtual void StepTime (int durationType)
		{
			int removeCnt = 0;
			for (int i = activeDresses.Count - 1; 0 <= i; --i) {
				var dress = activeDresses [i];
				if (dress.durationType != durationType) continue;

				//パネルドレスは着せ替え効果時間では削除しない
				if (dress.IsPanelDress) continue;

				ConsumeRestTime (dress, true);

				if (dress.isEnd) {
					removeCnt++;
				}
			}

			if (removeCnt > 0) {
				OnDressChange ();
			}
		}

		/// <summary>
		/// Decrements restTime. At zero or below the dress ends: for example, restTime 1 becomes 0
		/// and the dress is removed with a clip event, a timing action and a log. Notifies the
		/// owner unless isSilent is set.
		/// </summary>
		public void ConsumeRestTime (Dress dress, bool isSilent = false)
		{
			if (dress.isEnd) return;
			dress.restTime--;
			if (dress.restTime > 0) return;

			dress.isEnd = true;

			scene.AddClipEvent (IngameSequence.BaseClipEvent.CreateRemoveDress (getOwnerStagePieceId(), dress.dressType));

			activeDresses.Remove (dress);
			RemoveTimingAction (dress.dressType, getOwnerStagePieceId());

			RemoveDressLog(dress, getOwnerRichName());

			if (!isSilent) {
				OnDressChange ();
			}
		}

		/// <summary>
		/// Uses the type's display name when it has one, and a nameless text otherwise.
		/// </summary>
		private void RemoveDressLog (Dress dress, string unitName)
		{
			string stateText = DressType.GetDressTypeName(dress.dressType);
			//名称ありのとき
			if (stateText != string.Empty) {
				scene.sequenceMaker.AddNormalLog (string.Format(TextHelper.Get(15057), unitName, stateText), IngameSequence.LogItem.Tag.Default);
			}
			else {
				//名称なしのとき
				scene.sequenceMaker.AddNormalLog (string.Format(TextHelper.Get(15058), unitName), IngameSequence.LogItem.Tag.Default);
			}
		}

		/// <summary>
		/// Runs follow-up work on the owner unit for a removed dress type. Nothing happens when the
		/// unit is missing or dead, and types that are not listed need nothing.
		/// </summary>
		private void RemoveTimingAction(int type, int unitId)
		{
			//ユニットが生きているか
			var unit = scene.unitManager.GetUnit ( unitId );
			if ( unit == null || unit.IsDead ) {
				return;
			}

			switch (type) {
			case 1007:
			case 1008:
			case 1009:

				unit.RecalcParam ();
				break;
			case 4009:

				//魔法陣暗転解除
				scene.RemoveDarkness ();
				break;
			case 4014:

				scene.UnitLogicChangeElem (unit);
				break;
			default:
				break;
			}
		}
		

		public int GetOwnerStagePieceId ()
		{
			return getOwnerStagePieceId ();
		}

		/// <summary>
		/// Copies each active dress into a plain DressBase, producing an array in list order.
		/// </summary>
		public DressBase[] Export()
		{
			return ListHelper.Map(activeDresses, (Dress dress) => new DressBase(dress))
				.ToArray();
		}

		/// <summary>
		/// A null array leaves the dresses untouched. Otherwise the list is replaced by Dress
		/// copies of the input, and the owner is notified once, even for an empty array.
		/// </summary>
		public void Import(DressBase[] dresses)
		{
			if (dresses == null) return;

			this.activeDresses.Clear();

			foreach (DressBase d in dresses) {
				var dress = new Dress(d);
				this.activeDresses.Add(dress);
			}

			OnDressChange ();
		}
	}
}
