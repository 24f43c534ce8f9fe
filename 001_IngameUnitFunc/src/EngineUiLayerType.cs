/// <summary>
/// Layers of the engine (project settings) that the UI moves objects to, by name: the member's
/// name is the layer's name, e.g. LayerMask.GetMask(EngineUiLayerType.Tutorial.ToString()).
/// </summary>
public enum EngineUiLayerType
{
	/// <summary>The layer of objects shown above the tutorial's dark overlay.</summary>
	Tutorial,
}
