/// <summary>
/// Holds an obstacle's id, name, lvMax, int-typed isTarget, hp, dfs and an obstacleImage string;
/// the copy constructor goes through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class ObstacleMasterBaseModel {
	public int id ;
	public string name ;
	public int lvMax ;
	public int isTarget ;
	public int hp ;
	public int dfs ;
	public string obstacleImage ;


	public ObstacleMasterBaseModel() {
	}

	public ObstacleMasterBaseModel (ObstacleMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(ObstacleMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
