using System.Collections.Generic;

/// <summary>
/// Tutorial steps (m_tutorial_steps) by id. The ids rise through the tutorial, so the next step is
/// the next id.
/// </summary>
public class TutorialStepMasterManager
{
	public static TutorialStepMasterManager Instance { get { return SingletonMonoBehaviour<MasterManager>.Instance.TutorialStepMasterManager; } }

	/// <summary>tutorialId of a player who has finished the tutorial.</summary>
	public const int Completed = Defs.TutorialStepId.Finish;

	IDictionary<int, TutorialStepMasterModel> steps = new SortedDictionary<int, TutorialStepMasterModel>();

	public void Import(TutorialStepMasterBaseModel[] models)
	{
		var dict = new SortedDictionary<int, TutorialStepMasterModel>();
		foreach (var model in models)
		{
			dict.AddWithAssertUnique(model.id, new TutorialStepMasterModel(model));
		}
		steps = dict;
	}

	public TutorialStepMasterModel GetById(int id)
	{
		return steps.GetOrNullWithAssert(id, "m_tutorial_steps.id");
	}

	/// <summary>
	/// The first step id above the given one; after the last step, Completed.
	/// </summary>
	public int GetNextStep(int curStep)
	{
		foreach (var id in steps.Keys)
		{
			if (curStep < id)
			{
				return id;
			}
		}
		return Completed;
	}
}
