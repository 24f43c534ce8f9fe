namespace Tutorial
{
	/// <summary>
	/// Tutorial steps that screens check by name.
	/// </summary>
	public static class Id
	{
		/// <summary>The step after Ingame5620, set by TutorialStreams.SkillFlow1: the skill use button is shown.</summary>
		public const int UseSkill = Defs.TutorialStepId.Ingame5630;
	}
}
