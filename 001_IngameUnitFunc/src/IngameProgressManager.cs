using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game progress of each deck: a quest started with a deck keeps its progress here until
/// its result is sent, so an interrupted quest can be resumed. The list is kept in the general save
/// data.
/// </summary>
public class IngameProgressManager : SubInstanceOf<GameRuleManager, IngameProgressManager>
{
	List<IngameProgressModel> progresses = new List<IngameProgressModel>();

	/// <summary>
	/// Takes the progresses read from the save data (null gives none).
	/// </summary>
	public void Load(IngameProgressModel[] saved)
	{
		progresses = saved == null ? new List<IngameProgressModel>() : new List<IngameProgressModel>(saved);
	}

	/// <summary>
	/// Writes the progresses into the general save data and saves it.
	/// </summary>
	public void Save()
	{
		var saveManager = SingletonMonoBehaviour<SaveManager>.Instance;
		saveManager.SaveData.ingameProgresses = progresses.ToArray();
		saveManager.Save();
	}

	/// <summary>
	/// The progress of the deck, or null when no quest runs with it.
	/// </summary>
	public IngameProgressModel GetByDeckId(int deckId)
	{
		return progresses.Find(p => p.preStartInfo.deckId == deckId);
	}

	/// <summary>
	/// A new progress for the deck, replacing the one it had.
	/// </summary>
	public IngameProgressModel Create(int deckId)
	{
		RemoveByDeckId(deckId);
		var progress = new IngameProgressModel();
		progress.preStartInfo.deckId = deckId;
		progresses.Add(progress);
		return progress;
	}

	public void Remove(IngameProgressModel progress)
	{
		progresses.Remove(progress);
	}

	public void RemoveByDeckId(int deckId)
	{
		progresses.RemoveAll(p => p.preStartInfo.deckId == deckId);
	}

	/// <summary>
	/// Debug page: each deck's progress state, with a button that drops it.
	/// </summary>
	public static Action DrawDebugMenu_Deck()
	{
		return () =>
		{
			var manager = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance;
			GUILayout.Label("---- Ingame Progress");
			foreach (var progress in manager.progresses.ToArray())
			{
				GUILayout.Label("deck " + progress.preStartInfo.deckId + ": " + progress.State);
				if (GUILayout.Button("Remove deck " + progress.preStartInfo.deckId))
				{
					manager.Remove(progress);
					manager.Save();
				}
			}
		};
	}
}
