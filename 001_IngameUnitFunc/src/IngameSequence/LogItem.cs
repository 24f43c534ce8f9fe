/*
 * Immutable log entry: the constructor stores the level, tag and rich text, and derives plainText
 * from the rich text once.
 */
using System;

namespace IngameSequence
{
  public class LogItem
  {
    /// <summary>
    /// Bit flags, so tags combine with |; All is int.MaxValue, setting every non-sign bit and so
    /// covering each defined tag.
    /// </summary>
    [Flags]
    public enum Tag
    {
      None = 0,
      Default = 1 << 0,
      ItemGet = 1 << 1,
      TrapFire = 1 << 2,
      DeadEnemy = 1 << 3,
      EnterRoom = 1 << 4,

      All = int.MaxValue,
    }
    public enum LogLv
    {
      Debug,
      Normal,
    }
        public readonly LogLv    lv;
        public readonly string  richText;
        public readonly Tag     tag;
        public readonly string  plainText;

        public LogItem(LogLv _lv, Tag _tag,    string _richText)
        {
            StringHelper.CountLengthForRichText("");

            lv          = _lv;
            tag         = _tag;
            richText     = _richText;
            this.plainText = StringHelper.RichToPlaneText(this.richText);
        }
  }

}
