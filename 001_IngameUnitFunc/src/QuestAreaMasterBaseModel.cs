/// <summary>
/// Holds an id, questType and name string; the copy constructor delegates through virtual
/// ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class QuestAreaMasterBaseModel {
	public int id ;
	public int questType ;
	public string name ;


	public QuestAreaMasterBaseModel() {
	}

	public QuestAreaMasterBaseModel (QuestAreaMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(QuestAreaMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
