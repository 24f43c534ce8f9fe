/*
 * Keeps an estimate of server time. SetSvStart records a server start time together with three
 * client reference points: client JST time, Environment.TickCount and Time.realtimeSinceStartup.
 * Each frame Update adds the time elapsed since then, measured each of those ways, to get three
 * estimates. NowJst returns the TickCount-based one. The border properties derive day boundaries
 * from it using the configured border hour. Start seeds the clock with the client's own time and
 * registers a debug page showing all three estimates.
 */
using System;
using System.Text;
using UniRx;
using UnityEngine;

/// <summary>
/// 基本時刻を扱うクラス
/// 時刻変更に対応するためにこいつ in GUIでクライアント時刻をいじる
/// userのDateをこっから静的にいじる
/// UnityからDateTime.NowアクセスがNG
/// </summary>
public class DateTimeManager : SingletonMonoBehaviour<DateTimeManager>
{
    /// <summary>
    /// Server time as of the last SetSvStart; all three estimates add elapsed client time to it.
    /// </summary>
    DateTime svStart;

    /// <summary>
    /// clStart -> Dateに至る係数のみを変更するパターン
    /// </summary>
    DateTime svNow1;
    /// <summary>
    /// tick -> Dateのみ変更するパターン
    /// </summary>
    DateTime svNow2;
    /// <summary>
    /// Time.realtime -> Dateのみ変更するパターン
    /// </summary>
    DateTime svNow3;

    DateTime clStart;
    float clStartSec;
    /// <summary>
    /// 計測開始時点の、Environment.TickCount
    /// </summary>
    long clStartMsec;
    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
    }
    void Start()
    {
        // Seeded with client time, so NowJst has a value before any server time is supplied.
        SetSvStart(DateTimeHelper.GetClientJstNow());

        SingletonMonoBehaviour<DebugManager>.Instance.AddPage(gameObject, () =>
        {
            var sb = new StringBuilder();
            sb.AppendLine("---- DateTimeManger");
            sb.AppendLine("now1: " + DateTimeFormatHelper.ToYMDHMS(this.svNow1));
            sb.AppendLine("now2: " + DateTimeFormatHelper.ToYMDHMS(this.svNow2));
            sb.AppendLine("now3: " + DateTimeFormatHelper.ToYMDHMS(this.svNow3));
            GUILayout.Label(sb.ToString());
        });
    }

    /// <summary>
    /// Example for svNow2: svStart is 12:00:00 and TickCount was 5000 at that point; at 65000 the
    /// elapsed time is 60 s, so svNow2 is 12:01:00. svNow1 follows changes to the device clock,
    /// while svNow2 and svNow3 do not.
    /// </summary>
    void Update()
    {
        {
            var clNow = DateTimeHelper.GetClientJstNow();
            var clElapsed = clNow - this.clStart;
            this.svNow1 = this.svStart + clElapsed;
        }
        {
            var msec = System.Environment.TickCount;
            var elapsed = TimeSpan.FromMilliseconds(msec - this.clStartMsec);
            this.svNow2 = this.svStart + elapsed;
        }
        {
            var sec = Time.realtimeSinceStartup;
            var sp = TimeSpan.FromSeconds(sec - this.clStartSec);
            this.svNow3 = this.svStart + sp;
        }
    }

    /// <summary>
    /// Resets the estimates and all three reference points together, so elapsed time starts again
    /// from zero.
    /// </summary>
    public void SetSvStart(DateTime _svStart)
    {
        var t1 = this.NowJst;
        this.svStart = _svStart;

        this.svNow1 = this.svStart;
        this.svNow2 = this.svStart;
        this.svNow3 = this.svStart;

        this.clStart = DateTimeHelper.GetClientJstNow();
        this.clStartSec = Time.realtimeSinceStartup;
        this.clStartMsec = System.Environment.TickCount;
        var t2 = this.NowJst;
    }


    /// <summary>
    /// 日本時間now
    /// </summary>
    public DateTime NowJst
    {
        get
        {
            return this.svNow2;
        }
    }

    public DayOfWeek BorderWeek
    {
        get
        {
            var now = this.NowJst;
            // Shifting back by the border hour makes times before the border count as the previous
            // day. With a border hour of 4, Monday 03:00 becomes Sunday 23:00, which gives Sunday.
            return now.AddHours(-SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_BorderHour)
                .DayOfWeek;
        }
    }
    public int BorderWeekInt
    {
        get
        {
            int ret;
            var now = this.NowJst;
            ret = (int)now.AddHours(-SettingManager.Instance.Settings.root_BorderHour).DayOfWeek;
            // Renumbers so that Monday is 1 and Sunday is 7 instead of 0.
            if (ret == 0)
            {
                ret = 7;
            }
            return (int)ret;
        }
    }

    /// <summary>
    /// 本日の境界時刻
    /// </summary>
    public DateTime BorderTime
    {
        get
        {
            // With border hour 4: Tuesday 02:00 shifts to Monday 22:00, giving Monday 04:00;
            // Tuesday 05:00 shifts to Tuesday 01:00, giving Tuesday 04:00.
            var dt = NowJst.AddHours(-SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_BorderHour);
            return new DateTime(dt.Year, dt.Month, dt.Day,
                SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_BorderHour, 0, 0);
        }
    }

    /// <summary>
    /// 次の境界時刻
    /// </summary>
    public DateTime NextBorderTime
    {
        get
        {
            // With border hour 4: Tuesday 02:00 plus 20 h is Tuesday 22:00, giving Tuesday 04:00;
            // Tuesday 05:00 becomes Wednesday 01:00, giving Wednesday 04:00.
            var dt = NowJst.AddHours(24 - SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_BorderHour);
            return new DateTime(dt.Year, dt.Month, dt.Day,
                SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_BorderHour, 0, 0);
        }
    }

    /// <summary>
    /// 指定日時時切り捨て
    /// </summary>
    public DateTime FloorByBorderTime(DateTime dt)
    {
        return DateTimeHelper.FloorByBorderHour(
            dt,
            BorderHour);
    }

    public int BorderHour
    {
        get
        {
            return SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_BorderHour;
        }
    }
}
