/*
 * Plays a clip tree by keeping the set of clips currently running. Setup seeds it with the root if
 * the root has children. Each Step advances them and replaces every clip that has stopped playing
 * with its children. IsPlaying stays true until no clip is left.
 */
using System;
using System.Collections.Generic;

namespace IngameSequence
{
	public class SequencePlayer
	{
		public List<Clip> activeClips = new List<Clip>();

		public List<Clip> workClips = new List<Clip>();

		private Action<LogItem> onPopLogItem;

		public bool IsPlaying
		{
			get
			{
				return 0 < activeClips.Count;
			}
		}

		public void Setup(Clip rootClip, Action<LogItem> _onPopLogItem)
		{
			activeClips.Clear();
			if (0 < rootClip.childs.Count)
			{
				activeClips.Add(rootClip);
			}
			onPopLogItem = _onPopLogItem;
		}

        public void Step()
        {
            workClips.Clear();
            // Iterates a copy so activeClips can change inside the loop; children appended to the
            // copy are stepped in this same call.
            workClips.AddRange(activeClips);
            for (int i = 0; i < workClips.Count; i++)
            {
                Clip clip = workClips[i];
                clip.Step(onPopLogItem);
                if (clip.IsPlaying)
                {
                    continue;
                }
                activeClips.Remove(clip);
                workClips.AddRange(clip.childs);
                activeClips.AddRange(clip.childs);
            }
        }
	}
}
