/// <summary>
/// The effects shown over a unit's body.
/// </summary>
public class UnitBodyEffect
{
	public class Effect
	{
		/// <summary>
		/// The camera the effect is seen through: the in-game scene's world camera, which sees
		/// the units.
		/// </summary>
		public UnityEngine.Camera targetCamera
		{
			get { return IngameSceneController.Instance.worldCamera.camera; }
		}
	}

	public readonly Effect effect2 = new Effect();
}
