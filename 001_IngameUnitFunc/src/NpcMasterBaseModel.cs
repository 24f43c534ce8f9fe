/// <summary>
/// Holds an id, six npc text strings that default to null, face, back and front coordinates as int
/// X/Y pairs, and an int-typed isPublic; because the copy constructor calls virtual ImportFromBase,
/// an override runs before any subclass constructor body.
/// </summary>
public class NpcMasterBaseModel {
	public int id ;
	public string npcName ;
	public string npcAge ;
	public string npcJob ;
	public string npcAny ;
	public string npcDetail1 ;
	public string npcDetail2 ;
	public int faceX ;
	public int faceY ;
	public int resourceBackX ;
	public int resourceBackY ;
	public int resourceFrontX ;
	public int resourceFrontY ;
	public int isPublic ;


	public NpcMasterBaseModel() {
	}

	public NpcMasterBaseModel (NpcMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(NpcMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
