/// <summary>
/// Scene parameter whose only added field is the next Constants.Scene.
/// </summary>
public class ResourceLoadSceneParameterModel : SceneParameterModel
{
    public Constants.Scene nextScene;
}
