/*
 * Server reply types for the home screen (HomeResult) and for the message list and message receive
 * calls, one reply type per call. All four extend WWWModel.
 */
using UnityEngine;


namespace HomeOperation{
	public class HomeResult : WWWModel{
		/// <summary>
		/// Carries the notice text for an interrupted cooperative request, together with the player
		/// data sent with it.
		/// </summary>
		public class IncompletedRequestResult{
			public string		text;
            public UserLoadModel player;
			
			public IncompletedRequestResult()
			{
			}
		}

		public int						message;				//フレンドからのプレゼントの数
		public int						frequest;			//フレンドのリクエストの数
		public int						frescue;			//フレンドの救助通知数
		public byte[]					rescuedDecks;		//救助出来たヘルプデッキ達。trueで救助された。
		public LoginBonusModel[]		bonus;				//受け取れるログインボーナス
		public IncompletedRequestResult	incompletedRequestResult;	//協力中断の通知
        public PlayerAchievementTimeBaseModel[] achievements;		//完了した実績達成情報
		public HomeBannerModel[]		banners;			//ホームバナー情報
		public EventBannerModel[]		event_banners;		//イベントバナー情報
		public int						stamina;			//スタミナ残量
		public System.DateTime			staminaUpdateAt;	//スタミナ最終更新時刻
		public int						receivedEmblemCount;//受け取り可能なエンブレム報酬数
		public PlayerEmblemBaseModel	playerEmblem;	// 編成中のプレイヤーエンブレムパラメータ
		public byte						isNeedEmblemNotice;	// エンブレムフラグを返却するかどうか
		public int						homeInfoVer;			// ホーム情報バージョン
		public int						unreadActmissionCount;		//未受け取りのうみのおくりものの数
		public TextDialogDataModel		actmissionDialog;		//うみのおくりもの終了時にダイアログを表示するデータ

		public HomeResult()
		{
		}
	}
}

namespace HomeOperation{
	/// <summary>
	/// Server reply carrying the message list.
	/// </summary>
	public class MsgListResult : WWWModel{
		public MessageModel[]	messages;

		public MsgListResult()
		{
		}
	}
}

namespace HomeOperation{
	/// <summary>
	/// Reply to receiving one message: the unit or item granted, plus the messages left. gem, gacha
	/// and coin are nullable, so an amount the reply leaves out is kept apart from zero.
	/// </summary>
	public class MsgReceiveResult : WWWModel{
		public PlayerUnitBaseModel		unit;
		public ItemModel				item;
		public int?						gem;
		public int?						gacha;
		public int?						coin;
		public MessageModel[]			messages;
		
		public MsgReceiveResult()
		{
		}
	}
}

namespace HomeOperation{
	/// <summary>
	/// Reply to receiving all messages at once, with arrays of units and items in place of the
	/// single unit and item.
	/// </summary>
	public class MsgAllReceiveResult : WWWModel{
		public PlayerUnitBaseModel[]	units;
		public ItemModel[]				items;
		public int?						gem;
		public int?						gacha;
		public int?						coin;
		public MessageModel[]			messages;
		
		public MsgAllReceiveResult()
		{
		}
	}
}
