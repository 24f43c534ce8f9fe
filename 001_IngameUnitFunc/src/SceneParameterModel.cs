/// <summary>
/// Empty base type for scene parameters such as ResourceLoadSceneParameterModel.
/// </summary>
public class SceneParameterModel
{
}
