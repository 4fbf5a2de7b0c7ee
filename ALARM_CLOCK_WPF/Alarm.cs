/*
 * Holds one alarm as a struct whose paired properties keep two views of a value in step: Time and
 * TimeStr, Snooze and SnoozeTS, and Repeat and the seven day flags. Repeat is "1" for an alarm
 * that repeats on the flagged weekdays. Any other value marks a one-off, which process turns into
 * the date string of the day it rings and later disables once that moment has passed. RunTime then
 * combines the day offset from AlarmData.WhenWillYouRunInt with Time to give the moment the alarm
 * rings.
 */
using System;

namespace ALARM_CLOCK_WPF
{
    public struct Alarm
    {
        public bool Enable;

        TimeSpan _Time;
        string _TimeStr;
        string _Repeat;
        bool _Sun;
        bool _Mon;
        bool _Tue;
        bool _Wed;
        bool _Thu;
        bool _Fri;
        bool _Sat;
        public string Note;
        int _Snooze;
        TimeSpan _SnoozeTS;
        public string Music;
        public TimeSpan Time
        {
            get
            {
                return _Time;
            }
            set
            {
                _Time = value;
                // Only hours and minutes go into the text, zero-padded, so 7 h 5 min gives
                // "07:05"; seconds and days are dropped.
                _TimeStr = ZCore.ZString.FillZero(_Time.Hours, 2) + ":" + ZCore.ZString.FillZero(_Time.Minutes, 2);
            }
        }
        public string TimeStr
        {
            get
            {
                return _TimeStr;
            }
            set
            {
                _TimeStr = value;
                // The text is stored as given next to its parsed span, so "7:30" stays "7:30" in
                // TimeStr while Time becomes 7 h 30 min.
                _Time = TimeSpan.Parse(value);
            }
        }
        public string Repeat
        {
            get
            {
                return _Repeat;
            }
            set
            {
                _Repeat = value;
                // Any value other than "1" makes the alarm a one-off, so every weekday flag is
                // cleared; setting "1" keeps the flags.
                if (value != "1")
                {
                    _Sun = _Mon = _Tue = _Wed = _Thu = _Fri = _Sat = false;
                }
            }
        }
        public bool Sun
        {
            get
            {
                return _Sun;
            }
            set
            {
                _Sun = value;
                // Only ticking a day switches the alarm to weekly; clearing a day leaves Repeat as
                // it is, even when no day is left ticked.
                if (value)
                    cycleChanged();
            }
        }
        public bool Mon
        {
            get
            {
                return _Mon;
            }
            set
            {
                _Mon = value;
                if (value)
                    cycleChanged();
            }
        }
        public bool Tue
        {
            get
            {
                return _Tue;
            }
            set
            {
                _Tue = value;
                if (value)
                    cycleChanged();
            }
        }
        public bool Wed
        {
            get
            {
                return _Wed;
            }
            set
            {
                _Wed = value;
                if (value)
                    cycleChanged();
            }
        }
        public bool Thu
        {
            get
            {
                return _Thu;
            }
            set
            {
                _Thu = value;
                if (value)
                    cycleChanged();
            }
        }
        public bool Fri
        {
            get
            {
                return _Fri;
            }
            set
            {
                _Fri = value;
                if (value)
                    cycleChanged();
            }
        }
        public bool Sat
        {
            get
            {
                return _Sat;
            }
            set
            {
                _Sat = value;
                if (value)
                    cycleChanged();
            }
        }
        public int Snooze
        {
            get
            {
                return _Snooze;
            }
            set
            {
                _Snooze = value;
                // Builds "00:n:00", so 5 gives 5 minutes; the text has to parse as minutes, which
                // holds for 0 to 59.
                _SnoozeTS = TimeSpan.Parse("00:" + _Snooze.ToString() + ":00");
            }
        }
        public TimeSpan SnoozeTS
        {
            get
            {
                return _SnoozeTS;
            }
            set
            {
                _SnoozeTS = value;
                // Only the minutes part is kept, so 1 h 5 min gives Snooze 5.
                _Snooze = _SnoozeTS.Minutes;
            }
        }
        /// <summary>
        /// Marks the alarm as weekly without touching the day flags, which the calling setter has
        /// already set.
        /// </summary>
        void cycleChanged()
        {
            _Repeat = "1";
        }
        /// <summary>
        /// 对过期时间进行处理
        /// </summary>
        public void process()
        {
            // Disabled alarms and weekly ones need no date handling.
            if (!Enable)
                return;
            if (Repeat == "1")
                return;
            //测试开始时间是否过期
            try
            {
                // A one-off that already has a date is disabled if that date is past, or if it is
                // today and its time has come.
                DateTime datetime = DateTime.Parse(Repeat);
                DateTime date = datetime.Date;
                if (date < DateTime.Now.Date)
                {
                    //说明该闹钟全面弃用
                    Enable = false;
                }
                else if (date == DateTime.Now.Date)
                {
                    // Equal times count as passed, so an 08:00 alarm checked at exactly 08:00:00
                    // is disabled.
                    if (Time <= DateTime.Now.TimeOfDay)
                    {
                        Enable = false;
                    }
                }
            }
            catch
            {
                // Repeat is not a date yet, e.g. "0" or null, so the one-off gets the next day its
                // time falls on: at 10:00, a 09:00 alarm is dated tomorrow and an 11:00 one today.
                DateTime dt = DateTime.Now;
                if (_Time <= dt.TimeOfDay)
                {
                    dt = dt.AddDays(1);
                }
                DateTime time = dt.Date;
                // Written to the field rather than the property, so the day flags are not cleared
                // here.
                _Repeat = time.ToString();
            }
        }
        /// <summary>
        /// 返回一个DateTime对象的闹钟响应时间
        /// </summary>
        /// <returns></returns>
        public DateTime RunTime()
        {
            // The day count is added to now and the time of day is replaced by Time with seconds
            // at zero: an offset of 2 and a Time of 12:00 give the day after tomorrow at 12:00:00.
            DateTime time = DateTime.Now;
            time = time.AddDays(AlarmData.WhenWillYouRunInt(this));
            time = new DateTime(time.Year, time.Month, time.Day, Time.Hours, Time.Minutes, 0);
            return time;
        }
    }
}
