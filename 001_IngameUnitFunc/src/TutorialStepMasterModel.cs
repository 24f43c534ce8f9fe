/*
 * Master record for a tutorial step. CreateView instantiates the prefab under
 * Prefabs/TutorialStep/ named by prefabName and passes this record to its
 * TutorialStepViewController.
 */
using UnityEngine;

public class TutorialStepMasterModel : TutorialStepMasterBaseModel
{
	public TutorialStepMasterModel()
	{
	}
	
	public TutorialStepMasterModel( TutorialStepMasterBaseModel baseModel ) : base( baseModel )
	{
	}

	public string PrefabPath
	{
		get
		{ 
			return "Prefabs/TutorialStep/" + this.prefabName; 
		}
	}
	
	public GameObject CreateView()
	{
		GameObject prefabObj = GameObjectHelper.GetPrefab( PrefabPath );
		GameObject viewObj = GameObjectHelper.Instantiate( prefabObj );

		var viewComp = GameObjectHelper.GetComponentWithAssert<TutorialStepViewController>( viewObj );

		// Without the controller, the instance is still returned, just not set up.
		if( viewComp != null )
		{
			viewComp.Setup( this );
		}
		
		return viewObj;
	}
}
