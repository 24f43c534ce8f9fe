namespace IngameSequence
{
    /// <summary>
    /// Scene states a played sequence goes on to (Routine_PlaySequence's nextState).
    /// </summary>
    public static class Id
    {
        /// <summary>
        /// Back to the player's input at the start of a turn.
        /// </summary>
        public const int Default = IngameSceneController.EnState.WaitInput1;
    }
}
