/*
 * Holds shared compile-time constants: scene name strings and integer IDs for unit growth
 * parameters, grouped into static classes that cannot be instantiated.
 */
using Valrador;
using Types;


namespace Defs {
	///--------------------------------------------------------------------------
	/// <summary>
	///シーン名.
	/// </summary>
	///--------------------------------------------------------------------------
    public static class UnitySceneName {
		public const string Init = "init";
		public const string Reboot = "reboot"; // 再起動シーン
    } // UnitySceneName

	///--------------------------------------------------------------------------
	/// <summary>
	///ユニット育成パラメータID.
	/// </summary>
	///--------------------------------------------------------------------------
    public static class UnitGrowParamId {
		/// <summary>
		/// IDs run consecutively from 1 to 5; as const values they are copied into calling code at
		/// compile time, so changing one means rebuilding those callers.
		/// </summary>
		public  const int			Hp = 1;
		public  const int			Ap = 2;
		public  const int			Atk = 3;
		public  const int			Dfs = 4;
		public  const int			AvoidProb = 5;
    } // UnitGrowParamId
}
