/*
 * Keeps the alarms as Alarm elements under an in-memory XML root, loaded from alarms.xml in the
 * program's base directory by the constructor and written back only by Db_Save. Alarm_Add,
 * Alarm_Delete and Alarm_Edit change the in-memory tree alone, so their changes last only if
 * Db_Save runs afterwards. The readers turn elements back into Alarm objects through
 * SPEC_XElementToAlarm and call process on each. A Repeat of "1" marks a weekly alarm driven by
 * the seven day flags, and any other Repeat is parsed as a date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ALARM_CLOCK_WPF
{
    /// <summary>
    /// 闹钟数据库操作类
    /// </summary>
    public class AlarmData
    {
        /// <summary>
        /// Joined to the base directory in both the constructor and Db_Save, so loading and saving
        /// use the same file.
        /// </summary>
        const string xmlFileName = "alarms.xml";
        /// <summary>
        /// Starting value only, as the constructor always replaces it.
        /// </summary>
        XElement xmlRoot = XElement.Parse("<Root></Root>");

        /// <summary>
        /// A missing alarms.xml leaves an empty Root, so the first Db_Save creates the file. A
        /// damaged or locked one throws, so Db_Save cannot overwrite the alarms in it.
        /// </summary>
        public AlarmData()
        {
            // Built the same way as in Db_Save, so a load reads the file a save wrote.
            string xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + xmlFileName;
            try
            {
                // The reader is closed before parsing, so an unreadable file does not stay open.
                StreamReader sr = new StreamReader(xmlPath);
                string text = sr.ReadToEnd();
                sr.Close();
                xmlRoot = XElement.Parse(text);
            }
            catch (FileNotFoundException)
            {
                // Only a missing file is caught here, so the root starts empty.
                xmlRoot = XElement.Parse("<Root></Root>");
            }
        }

        /// <summary>
        /// 把XElement类的一个Alarm对象属性转换为Alarm类
        /// </summary>
        /// <param name="el"></param>
        /// <returns></returns>
        private Alarm SPEC_XElementToAlarm(XElement el)
        {
            // The bool and int casts throw when their element is missing, and so does
            // TimeSpan.Parse on a missing Time, while a missing Repeat, Note or Music becomes
            // null.
            return new Alarm()
            {
                Time = TimeSpan.Parse((string)el.Element("Time")),
                Enable = (bool)el.Element("Enable"),
                Repeat = (string)el.Element("Repeat"),
                Sun = (bool)el.Element("Sun"),
                Mon = (bool)el.Element("Mon"),
                Tue = (bool)el.Element("Tue"),
                Wed = (bool)el.Element("Wed"),
                Thu = (bool)el.Element("Thu"),
                Fri = (bool)el.Element("Fri"),
                Sat = (bool)el.Element("Sat"),
                Note = (string)el.Element("Note"),
                Snooze = (int)el.Element("Snooze"),
                Music = (string)el.Element("Music")
            };
        }
        /// <summary>
        /// The returned names match the day element names that Alarm_Add writes, so
        /// Alarm_GetRecentlyAlarms can pick the day flag by name.
        /// </summary>
        string COMM_DayOfWeek(DayOfWeek dt)
        {
            switch (dt)
            {
                case DayOfWeek.Sunday:
                    return "Sun";
                case DayOfWeek.Monday:
                    return "Mon";
                case DayOfWeek.Tuesday:
                    return "Tue";
                case DayOfWeek.Wednesday:
                    return "Wed";
                case DayOfWeek.Thursday:
                    return "Thu";
                case DayOfWeek.Friday:
                    return "Fri";
                case DayOfWeek.Saturday:
                    return "Sat";
            }
            // Reached only for a DayOfWeek value outside the seven named days.
            return null;
        }
        string SPEC_DayOfWeekToAbbreviationEN()
        {
            return COMM_DayOfWeek(System.DateTime.Now.DayOfWeek);
        }
        /// <summary>
        /// Counts days from now, e.g. on a Thursday an offset of 3 gives "Sun".
        /// </summary>
        string SPEC_DayOfWeekToAbbreviationEN(int howManyDays)
        {
            return COMM_DayOfWeek(System.DateTime.Now.AddDays(howManyDays).DayOfWeek);
        }       
        /// <summary>
        /// <para>返回长期有效的闹钟多少多少天后开始时间</para>
        /// 例如，今天周四，30秒之后第一个闹钟响，且周五该闹钟不可用，设置的周二时闹钟响，那么返回05；而如果设置的是周日该闹钟可用，那么返回03
        /// </summary>
        /// <param name="alarm"></param>
        /// <returns></returns>
        public static int WhenWillYouRunInt(Alarm alarm)
        {
            // Weekly alarms return 0 to 6 for the first flagged day. If the loop finds none, count
            // ends at 7. For example, if only today's flag is set and its time has passed, the
            // result is 7, a week ahead.
            int count = 0;
            if (alarm.Repeat == "1")
            {
                for (count = 0; count < 7; count++)
                {
                    // Today counts only while the alarm time is not yet past, and a time equal to
                    // now still counts.
                    if (count == 0)
                        if (alarm.Time < DateTime.Now.TimeOfDay) continue;
                    DateTime time = DateTime.Now;
                    time = time.AddDays(count);
                    switch (time.DayOfWeek)
                    {
                        case DayOfWeek.Sunday:
                            if (alarm.Sun)
                                return count;
                            break;
                        case DayOfWeek.Monday:
                            if (alarm.Mon)
                                return count;
                            break;
                        case DayOfWeek.Tuesday:
                            if (alarm.Tue)
                                return count;
                            break;
                        case DayOfWeek.Wednesday:
                            if (alarm.Wed)
                                return count;
                            break;
                        case DayOfWeek.Thursday:
                            if (alarm.Thu)
                                return count;
                            break;
                        case DayOfWeek.Friday:
                            if (alarm.Fri)
                                return count;
                            break;
                        case DayOfWeek.Saturday:
                            if (alarm.Sat)
                                return count;
                            break;
                    }
                }
            }
            else
            {
                // For a date alarm, a date two days ahead gives 2 and yesterday gives -1.
                count = (DateTime.Parse(alarm.Repeat).Date - DateTime.Now.Date).Days;
            }
            return count;
        }
        /// <summary>
        /// 添加闹钟
        /// </summary>
        /// <param name="newAlarm"></param>
        public void Alarm_Add(Alarm newAlarm)
        {
            // Time is stored from TimeStr, so readers parse that text back with TimeSpan.Parse,
            // and Alarm_Delete and the sorts compare it as a string.
            newAlarm.process();
            XElement el = new XElement("Alarm",
                    new XElement("Time", newAlarm.TimeStr),
                    new XElement("Enable", newAlarm.Enable),
                    new XElement("Repeat", newAlarm.Repeat),
                    new XElement("Sun", newAlarm.Sun),
                    new XElement("Mon", newAlarm.Mon),
                    new XElement("Tue", newAlarm.Tue),
                    new XElement("Wed", newAlarm.Wed),
                    new XElement("Thu", newAlarm.Thu),
                    new XElement("Fri", newAlarm.Fri),
                    new XElement("Sat", newAlarm.Sat),
                    new XElement("Note", newAlarm.Note),
                    new XElement("Snooze", newAlarm.Snooze),
                    new XElement("Music", newAlarm.Music)
                );
            // This changes memory only, so the file changes only once Db_Save runs.
            xmlRoot.Add(el);
        }

        /// <summary>
        /// 编辑闹钟
        /// </summary>
        /// <param name="oldVersion"></param>
        /// <param name="newVersion"></param>
        public void Alarm_Edit(Alarm oldVersion, Alarm newVersion)
        {
            // Every element matching oldVersion is removed. If none matches, this just adds
            // newVersion.
            Alarm_Delete(oldVersion);
            Alarm_Add(newVersion);
        }
        public void Alarm_Delete(Alarm target)
        {
            // Enable and Music are not compared, so stored alarms that differ only in those fields
            // are all removed together.
            var linq = from el in xmlRoot.Elements("Alarm")
                       where ((string)el.Element("Time") == target.TimeStr)
                       && ((string)el.Element("Repeat") == target.Repeat)
                       && ((bool)el.Element("Sun") == target.Sun)
                       && ((bool)el.Element("Mon") == target.Mon)
                       && ((bool)el.Element("Tue") == target.Tue)
                       && ((bool)el.Element("Wed") == target.Wed)
                       && ((bool)el.Element("Thu") == target.Thu)
                       && ((bool)el.Element("Fri") == target.Fri)
                       && ((bool)el.Element("Sat") == target.Sat)
                       && ((string)el.Element("Note") == target.Note)
                       && ((int)el.Element("Snooze") == target.Snooze)
                       select el;
            // A copy is gone over, as removing an element ends a query still running over them.
            foreach (var el in linq.ToList())
            {
                el.Remove();
            }
        }
        public void Db_Save()
        {
            string xmlPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + xmlFileName;
            // The false argument overwrites the file rather than appending to it.
            StreamWriter sw = new StreamWriter(xmlPath, false);
            // The whole tree is written as the text of its ToString, which replaces everything the
            // file held before.
            sw.Write(xmlRoot);
            sw.Close();
        }

        /// <summary>
        /// <para>获取最近的闹钟时间</para>
        /// <para>因为该函数的实现原理限制，最近的闹钟时间最长只能扩展到一周以后。</para>
        /// <para>如果要获取最近的闹钟时间，最快的方法是直接获取闹钟总长度，而不是索引到7天以内的所有时间</para>
        /// </summary>
        /// <returns></returns>
        public List<Alarm> Alarm_GetRecentlyAlarms(int count)
        {        
            List<Alarm> ret = new List<Alarm>();
            // The day scan stops once every stored alarm is listed, as no later day can add one.
            int All_Count =  xmlRoot.Elements("Alarm").Count();
            // The scan covers only today and the next six days, so alarms further away are never
            // returned.
            for (int i = 0; i < 7; i++)
            {
                // Checked at the start of each day, so a day's query is skipped once every stored
                // alarm is already listed.
                if (ret.Count >= All_Count)
                    return ret;
                DateTime date = DateTime.Now;
                date = date.AddDays(i);
                // Truncating to midnight lets a date-only Repeat compare equal to this day.
                date = date.Date;
                // A stored alarm matches this day when it is enabled and either is weekly with
                // this day's flag set or has a Repeat date equal to this day. On day 0 its time
                // must also be at or after now, and on later days any time matches. The results
                // are sorted by the Time text.
                var linq = (from el in xmlRoot.Elements("Alarm")
                            where
                            (bool)el.Element("Enable")
                            //这里不让"1"被转化为布尔值，因为其他情况下Repeat里可能会是DateTime类型，就不能转换为布尔值，所以才做所有判断
                            && (((string)el.Element("Repeat") == "1" && (bool)el.Element(SPEC_DayOfWeekToAbbreviationEN(i)))
                            || ((string)el.Element("Repeat") != "1" && DateTime.Parse((string)el.Element("Repeat")) == date))
                            && TimeSpan.Parse((string)el.Element("Time")) >=
                            ((i == 0) ? DateTime.Now.TimeOfDay : TimeSpan.Parse("00:00"))
                            orderby (string)el.Element("Time")
                            select el);
                foreach (var el in linq)
                {
                    Alarm newAlarm = SPEC_XElementToAlarm(el);
                    newAlarm.process();
                    // A weekly alarm can match on several days, so Contains, which uses Alarm's
                    // own equality, keeps it from being listed twice.
                    if (newAlarm.Enable && !ret.Contains(newAlarm))
                    {
                        ret.Add(newAlarm);
                    }
                    // The method returns as soon as count alarms are collected, even partway
                    // through a day. With count 1 it stops after the first one added.
                    if (ret.Count >= count)
                        return ret;
                }
            }
            // This list holds fewer than count alarms when the seven days do not contain enough.
            return ret;
        }
        /// <summary>
        /// <para>获取最近的闹钟</para>
        /// <para>因为该函数的实现原理限制，最近的闹钟实现时间最长只能扩展到一周以后。</para>
        /// <para>如果要获取最近的闹钟，最快的方法是直接获取闹钟总长度，而不是索引到7天以内的所有时间</para>
        /// </summary>
        /// <returns></returns>
        public Alarm Alarm_GetNextAlarm()
        {
            // When nothing is due within the seven days, the list is empty and indexing it throws
            // ArgumentOutOfRangeException.
            return Alarm_GetRecentlyAlarms(1)[0];
        }
        /// <summary>
        /// 获取所有闹钟
        /// </summary>
        /// <returns></returns>
        public List<Alarm> Alarm_GetAll()
        {
            List<Alarm> lst = new List<Alarm>();
            Alarm alarm = new Alarm();
            // The first element that fails to convert ends the loop, and the list keeps the alarms
            // converted before it.
            try
            {
                // The sort is by the Time text, not by a parsed TimeSpan value.
                var linq = from el in xmlRoot.Elements("Alarm") orderby (string)el.Element("Time") select el;
                foreach (var el in linq)
                {
                    alarm = SPEC_XElementToAlarm(el);
                    alarm.process();
                    lst.Add(alarm);
                }
            }
            catch
            { }
            return lst;
        }
        /// <summary>
        /// 一键创建随机XML文件
        /// </summary>
        /// <param name="num">自增数字最大值</param>
        public void DEBUG_OneClickCreateRandomXMLfile(int num)
        {
            Random rand = new Random();
            // One Alarm is reused for every loop pass, but each Alarm_Add turns the current values
            // into new elements, so later changes do not alter the alarms already added.
            Alarm alarm = new Alarm();
            alarm.Enable = true;
            // The loop is inclusive, so num 4 adds five alarms.
            for (int i = 0; i <= num; i++)
            {
                // The hour is drawn from 0 to 23 and the minute from 0 to 59.
                alarm.Time = TimeSpan.Parse(ZCore.ZString.FillZero(rand.Next(0, 24), 2) + ":" + ZCore.ZString.FillZero(rand.Next(0, 60), 2));
                alarm.Sun = rand.Next(0, 2) == 0 ? true : false;
                alarm.Mon = rand.Next(0, 2) == 0 ? true : false;
                alarm.Tue = rand.Next(0, 2) == 0 ? true : false;
                alarm.Wed = rand.Next(0, 2) == 0 ? true : false;
                alarm.Thu = rand.Next(0, 2) == 0 ? true : false;
                alarm.Fri = rand.Next(0, 2) == 0 ? true : false;
                alarm.Sat = rand.Next(0, 2) == 0 ? true : false;
                // When no day flag is set, Repeat is "0".
                if (!alarm.Sun && !alarm.Mon && !alarm.Tue && !alarm.Wed && !alarm.Thu && !alarm.Fri && !alarm.Sat)
                {
                    alarm.Repeat = "0";
                }
                else
                    alarm.Repeat = "1";
                alarm.Note = "diaobao " + i;
                // The snooze is a multiple of 5 from 0 to 30.
                alarm.Snooze = rand.Next(0, 7) * 5;
                alarm.Music = "";
                Alarm_Add(alarm);
            }
            // The file is saved once, after all the alarms are added, and it replaces the previous
            // contents.
            Db_Save();
        }
    }
}
