/*
 * Defines integer IDs for tutorial progress steps, grouped by screen in ascending thousands, plus
 * a separate small set of theater story IDs.
 */
using UnityEngine;

//============================================================================
/// TutorialStep
/// チュートリアルの進行状況定義
//============================================================================
namespace Defs {
	public static class TutorialStepId {
		/// <summary>
		/// Initial (1) and NameFixed (2) sit below every other step value, so they come first in
		/// any numeric ordering.
		/// </summary>
		public const int Initial = 1;
		public const int NameFixed = 2;

		/// <summary>
		/// First in-game group, 500 to 1500; the gaps between values, e.g. 810 then 900, leave room
		/// to insert IDs without changing existing ones.
		/// </summary>
		public const int Ingame500 = 500;
		public const int Ingame600 = 600;
		public const int Ingame700 = 700;
		public const int Ingame800 = 800;
		public const int Ingame810 = 810;
		public const int Ingame900 = 900;
		public const int Ingame910 = 910;
		public const int Ingame1000 = 1000;
		public const int Ingame1010 = 1010;
		public const int Ingame1100 = 1100;
		public const int Ingame1200 = 1200;
		public const int Ingame1300 = 1300;
		public const int Ingame1400 = 1400;
		public const int Ingame1500 = 1500;
		
		/// <summary>
		/// Gacha group in the 2000s, before the 3000s deck-edit and 4000s quest groups.
		/// </summary>
		public const int Gacha2000 = 2000;
		public const int Gacha2100 = 2100;
		public const int Gacha2110 = 2110;

		public const int DeckEdit3000 = 3000;
		public const int DeckEdit3100 = 3100;
		public const int DeckEdit3110 = 3110;
		public const int DeckEdit3200 = 3200;
		public const int DeckEdit3300 = 3300;
		
		public const int Quest4000 = 4000;
		public const int Quest4100 = 4100;
		public const int Quest4110 = 4110;
		public const int Quest4120 = 4120;
		public const int Quest4130 = 4130;
		public const int Quest4140 = 4140;
		public const int Quest4150 = 4150;
		public const int Quest4160 = 4160;

		/// <summary>
		/// A second in-game group from 5000 to 5710, separate from the 500 to 1500 one.
		/// </summary>
		public const int Ingame5000 = 5000;
		public const int Ingame5100 = 5100;
		public const int Ingame5200 = 5200;
		public const int Ingame5210 = 5210;
		public const int Ingame5230 = 5230;
		public const int Ingame5260 = 5260;
		public const int Ingame5270 = 5270;
		public const int Ingame5300 = 5300;
		public const int Ingame5310 = 5310;
		public const int Ingame5400 = 5400;
		public const int Ingame5500 = 5500;
		public const int Ingame5600 = 5600;
		public const int Ingame5610 = 5610;
		public const int Ingame5620 = 5620;
		public const int Ingame5630 = 5630;
		public const int Ingame5640 = 5640;
		public const int Ingame5700 = 5700;
		public const int Ingame5710 = 5710;

		/// <summary>
		/// Result values fall between Ingame5710 and Gacha6000.
		/// </summary>
		public const int Result5800 = 5800;
		public const int Result5810 = 5810;
		public const int Result5820 = 5820;
		public const int Result5830 = 5830;

		public const int Gacha6000 = 6000;
		public const int Gacha6100 = 6100;
		public const int Gacha6110 = 6110;
		public const int Gacha6120 = 6120;
		public const int Gacha6130 = 6130;
		public const int Gacha6140 = 6140;
		public const int Gacha6150 = 6150;

		public const int Home7000 = 7000;

		/// <summary>
		/// 9999 is the largest value here, above Home7000.
		/// </summary>
		public const int Finish = 9999;
	}

	//----------------------------------------------------------------------------
	/// <summary>
	/// シアターのストーリーID
	/// </summary>
	//----------------------------------------------------------------------------
	public static class TheaterStoryId {
		/// <summary>
		/// Story IDs are their own number space, not tutorial step values.
		/// </summary>
		public const int Prolog1 = 101;
		public const int Prolog2 = 102;
	}
}
