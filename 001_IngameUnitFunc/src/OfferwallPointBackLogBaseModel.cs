/*
 * Records a playerId, advertisementId and placeId with a backPoint and two DateTime stamps,
 * actionAt and pointBackAt; ImportFromBase hands both objects to ObjectHelper.ShallowCopyFields.
 */
using System;

public class OfferwallPointBackLogBaseModel {
	public int playerId ;
	public int advertisementId ;
	public int placeId ;
	public DateTime actionAt ;
	public int backPoint ;
	public DateTime pointBackAt ;


	public OfferwallPointBackLogBaseModel() {
	}

	public OfferwallPointBackLogBaseModel (OfferwallPointBackLogBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(OfferwallPointBackLogBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
