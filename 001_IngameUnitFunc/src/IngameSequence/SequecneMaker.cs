/*
 * Builds a tree of clips for later playback: the root has id 0, and curClip marks where new clips
 * are attached. AddClip hangs a clip under curClip. PushClip does the same and then makes the new
 * clip current, and PopClip climbs back to the parent, so pushes and pops must be paired to return
 * to the starting level. Delay accumulated on the current clip is stamped onto each child as it is
 * added. Log entries go both into one flat list and into the current clip's own logs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IngameSequence
{
    public class SequecneMaker
    {
        public Clip rootClip;

        public Clip curClip;

        /// <summary>
        /// Starts at 0, the root's id, so created clips are numbered 1, 2, 3 in creation order.
        /// </summary>
        public int lastClipId;

        public Clip lastClip;

        public List<string> log;

        private Action<string> debugLogFunc;

        public SequecneMaker()
        {
            rootClip = new Clip();
            rootClip.id = 0;
            curClip = rootClip;
            log = new List<string>();
        }

        private Clip CreateClip(BaseClipEvent evt)
        {
            lastClipId++;
            Clip clip = new Clip();
            clip.id = lastClipId;
            clip.clipEvent = evt;
            lastClip = clip;
            return clip;
        }

        /// <summary>
        /// The delay is cumulative for every later child of the current clip: AddDelaySec(0.5),
        /// AddClip(a), AddDelaySec(0.5), AddClip(b) gives clip a 0.5 s and clip b 1.0 s.
        /// </summary>
        public void AddDelaySec(float sec)
        {
            curClip.childDelaySec += sec;
        }

        public void AddClip(BaseClipEvent evt)
        {
            Clip clip = CreateClip(evt);
            AddClip(clip);
        }

        public void PushClip(BaseClipEvent evt)
        {
            Clip clip = CreateClip(evt);
            PushClip(clip);
        }

        public void AddClip(Clip clip)
        {
            // Converts the parent's running delay to frames at the moment of adding; delay added
            // afterwards does not change this clip.
            clip.delayCounter = IngameHelper.SecToFxFrame(curClip.childDelaySec);
            curClip.childs.Add(clip);
            clip.parent = curClip;
            if (clip.clipEvent != null)
            {
            }
        }

        public void PushClip(Clip clip)
        {
            AddClip(clip);
            curClip = clip;
        }

        /// <summary>
        /// At the root it returns the root and stays there, so an extra pop does nothing.
        /// </summary>
        public Clip PopClip()
        {
            if (null == curClip.parent)
            {
                return curClip;
            }
            curClip = curClip.parent;
            return curClip;
        }

        public Action<string> DebugLogFunc
        {
            get
            {
                // Created lazily as a do-nothing delegate, so the property never returns null.
                if (null == debugLogFunc)
                {
                    debugLogFunc = delegate(string str)
                    {
                    };
                }
                return debugLogFunc;
            }
        }

        public void AddNormalLog(string richText, LogItem.Tag tag = LogItem.Tag.Default)
        {
            // Null or empty text is dropped before a LogItem is made.
            if (StringHelper.isNullOrEmpty(richText))
            {
                return;
            }
            AddLog(new LogItem(LogItem.LogLv.Normal, tag, richText));
        }

        public void AddLog(LogItem logItem)
        {
            if (curClip == null)
            {
                return;
            }
            log.Add(logItem.richText);
            curClip.logs.Add(logItem);
        }

        /// <summary>
        /// Because of Conditional, calls to this method are compiled away in builds without the
        /// DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugLog(string str)
        {
            AddLog(new LogItem(LogItem.LogLv.Debug, LogItem.Tag.Default, str));
        }

        [Conditional("DEBUG")]
        public void DebugLogFormat(string format, params object[] objects)
        {
        }

        [Conditional("DEBUG")]
        public void DumpLog()
        {
            if (log.IsEmpty())
            {
                return;
            }
            string str = string.Empty;
            str = log.MkString("\n");
        }
    }
}
