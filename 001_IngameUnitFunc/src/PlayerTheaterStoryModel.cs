/*
 * Tracks a player's theater story and plays it as a coroutine, recording the play and saving
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System;

public class PlayerTheaterStoryModel :
    PlayerTheaterStoryBaseModel
{
    [NonSerialized] public bool isNeedUpdate;
    public PlayerTheaterStoryModel()
    {
    }
    
    public PlayerTheaterStoryModel(PlayerTheaterStoryBaseModel baseModel) : base(baseModel)
    {
    }

    public IEnumerator Routine_PlayTheaterStory()
    {
        var story = MasterManager.Instance.GetTheaterStory(this.storyId);

        var dialogRoutine = DialogManager.Instance.Routine_ShowTheaterDialog(story.id);
        // Forwards each step of the dialog routine, so the caller waits until the dialog ends.
        while (dialogRoutine.MoveNext())
        {
            yield return dialogRoutine.Current;
        }
        
        this.playedCount++;
        this.updatedAt = DateTimeManager.Instance.NowJst;
        this.isNeedUpdate = true;
        // The flag and counters are set before the export, so the saved copy includes this play.
        SaveManager.Instance.SaveData.theaterStories = UserManager.Instance.User.ExportTheaterStories();
        SaveManager.Instance.Save();
    }
}
