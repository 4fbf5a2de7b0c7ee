/*
 * Holds one alarm as a value type and keeps its paired fields in step: the time with its "HH:mm"
 * string, the snooze minutes with their TimeSpan, and the repeat text with the weekday flags.
 * Repeat is either the weekly marker "Mon~SUN" or a date string for a one-off alarm. process()
 * moves a one-off alarm onto a concrete date or turns it off once that date has passed, and
 * RunTime() builds the next firing moment from a day offset supplied by alarmData. Because alarm
 * is a struct, process() changes only the instance it is called on.
 */
using System;

namespace SuperAlarm
{
    public struct alarm
    {
        public bool Enable;
        /// <summary>
        /// Every setter of Time and TimeStr writes both of these fields, so they always describe
        /// the same moment.
        /// </summary>
        TimeSpan time;
        string timeStr;
        string repeat;
        bool sun;
        bool mon;
        bool tue;
        bool wed;
        bool thu;
        bool fri;
        bool sat;
        public string Note;
        int snooze;
        TimeSpan snoozeTS;
        public string Music;

        public TimeSpan Time
        {
            get { return time; }
            set
            {
                time = value;
                // Note that we must use doublicate digit values for a proper time format.
                timeStr = alarmData.myDoubleDigitStr(time.Hours) + ":" + alarmData.myDoubleDigitStr(time.Minutes);
            }
        }
        public string TimeStr
        {
            get { return timeStr; }
            set
            {
                timeStr = value;
                // The string is stored as given, not reformatted; for example "7:5" parses to
                // 7h05m while TimeStr stays "7:5".
                time = TimeSpan.Parse(value);
            }
        }
        public string Repeat
        {
            get { return repeat; }
            set
            {
                repeat = value;
                // Any value other than the weekly marker "Mon~SUN" is taken as a one-off date, so every
                // day flag is cleared.
                if (value != "Mon~SUN")
                {
                    sun = mon = tue = wed = thu = fri = sat = false;
                }
            }
        }
        public bool Sun
        {
            get { return sun; }
            set
            {
                sun = value;
                // Clearing a flag leaves Repeat unchanged, even when no day flag is left set.
                if (value) SetWeekly();
            }
        }
        public bool Mon
        {
            get { return mon; }
            set
            {
                mon = value;
                if (value) SetWeekly();
            }
        }
        public bool Tue
        {
            get { return tue; }
            set
            {
                tue = value;
                if (value) SetWeekly();
            }
        }
        public bool Wed
        {
            get { return wed; }
            set
            {
                wed = value;
                if (value) SetWeekly();
            }
        }
        public bool Thu
        {
            get { return thu; }
            set
            {
                thu = value;
                if (value) SetWeekly();
            }
        }
        public bool Fri
        {
            get { return fri; }
            set
            {
                fri = value;
                if (value) SetWeekly();
            }
        }
        public bool Sat
        {
            get { return sat; }
            set
            {
                sat = value;
                if (value) SetWeekly();
            }
        }

        public int Snooze
        {
            get { return snooze; }
            set
            {
                snooze = value;
                // For example, 5 builds "00:5:00", which parses to five minutes; values from 0 to
                // 59 map to that many minutes.
                snoozeTS = TimeSpan.Parse("00:" + snooze.ToString() + ":00");
            }
        }
        public TimeSpan SnoozeTS
        {
            get { return snoozeTS; }
            set
            {
                snoozeTS = value;
                // Only the minutes component is kept, so a span of 1h10m gives a Snooze of 10.
                snooze = snoozeTS.Minutes;
            }
        }

        /// <summary>
        /// Once any day flag is set, Repeat returns to the weekly marker "Mon~SUN", so process() treats
        /// the alarm as a repeating one.
        /// </summary>
        void SetWeekly()
        {
            repeat = "Mon~SUN";
        }
        /// <summary>
        /// Only one-off alarms are handled: a weekly alarm keeps the weekly marker and is left alone,
        /// and a disabled alarm is never touched.
        /// </summary>
        public void process()
        {
            if (!this.Enable)
                return;
            if (this.Repeat == "Mon~SUN")
                return;
            DateTime d = new DateTime();
            try
            {
                // Date drops any time part, so the comparisons below work on whole days.
                d = System.DateTime.Parse(this.Repeat).Date;
            }
            catch
            {
                // A Repeat that is not a date gets the next occurrence: today if Time is still
                // ahead, otherwise tomorrow. For example, at 09:00 an 08:30 alarm gets tomorrow's
                // date, stored as text that the next call parses back.
                d = System.DateTime.Now;
                if (this.Time <= d.TimeOfDay)
                    d = d.AddDays(1);
                this.repeat = d.Date.ToString();
                return;
            }
            // A date already in the past turns the alarm off.
            if (d < System.DateTime.Now.Date)
            {
                this.Enable = false;
                return;
            }
            // On the alarm's own day it stays on only while its time is still ahead.
            if (d == System.DateTime.Now.Date)
                if (this.Time <= System.DateTime.Now.TimeOfDay)
                    this.Enable = false;
        }

        public System.DateTime RunTime()
        {
            System.DateTime result = System.DateTime.Now;
            // The offset is a whole number of days counted from the current moment.
            result = result.AddDays(alarmData.WhenWillYouRunInt(this));
            // Seconds are zeroed; for example, with an offset of 1 at 22:00 and a Time of 06:15,
            // the result is tomorrow at 06:15:00.
            result = new DateTime(result.Year, result.Month, result.Day, this.Time.Hours, this.Time.Minutes, 0);
            return result;
        }
    }
}
