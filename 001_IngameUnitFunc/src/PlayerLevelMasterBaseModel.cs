/// <summary>
/// Holds a level with a long exp and an int stamina; the copy constructor delegates through virtual
/// ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class PlayerLevelMasterBaseModel {
	public int level ;
	public long exp ;
	public int stamina ;


	public PlayerLevelMasterBaseModel() {
	}

	public PlayerLevelMasterBaseModel (PlayerLevelMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerLevelMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
