/*
 * Keeps the alarm list as an XML tree in memory, loads it from alarms.xml in the program folder
 * and saves it back, and works out when alarms next ring. Db_Load replaces the shared root
 * element. Alarm_Add, Alarm_Delete and Alarm_Edit change that root in place, and only Db_Save
 * writes it to disk, so changes made since the last save are lost if the process ends. The query
 * methods rebuild alarm objects from elements through ToAlarm and call process() on each one. An
 * alarm repeats when Repeat holds "Mon~SUN" and its seven day flags say which days; any other
 * Repeat text is parsed as the single date it rings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace SuperAlarm
{
    public static class alarmData
    {
        private const string XML_FILENAME = @"alarms.xml";
        /// <summary>
        /// Every method reads or changes this one root. The static constructor sets it to an empty
        /// Alarms element, so calls made before Db_Load work on an empty list.
        /// </summary>
        private static XElement alarms;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static alarmData()
        {
            alarms = XElement.Parse(@"<Alarms/>");
        }

        /// <summary>
        /// Rebuilds an alarm from one stored Alarm element. The casts follow LINQ to XML rules: a
        /// missing Time, Enable, day or Snooze element makes the cast or TimeSpan.Parse throw,
        /// while a missing Repeat, Note or Music gives null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static SuperAlarm.alarm ToAlarm(XElement el)
        {
            return new alarm {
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
        /// Maps a weekday to the name of the element that holds its flag, so a query can look a day
        /// up by name. Every DayOfWeek value has a case, so null comes only from a value outside
        /// the enum.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string DayKey(DayOfWeek day)
        {
            switch (day)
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
            default:
                return null;
            }
        }

        /// <summary>
        /// TodayKey and DayKeyAfter read the weekday from the local clock at the moment of the
        /// call; DayKeyAfter(2) called on a Friday gives "Sun".
        /// </summary>
        private static string TodayKey()
        {
            return DayKey(DateTime.Now.DayOfWeek);
        }
        private static string DayKeyAfter(int i)
        {
            return DayKey(DateTime.Now.AddDays(i).DayOfWeek);
        }
        /// <summary>
        /// Pads a number below ten with one leading zero, so 7 becomes "07" and 12 stays "12". The
        /// test generator uses this to build hh:mm text for TimeSpan.Parse.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string myDoubleDigitStr(int num)
        {
            if (num < 10)
            {
                return "0" + num.ToString();
            }
            return num.ToString();
        }

        /// <summary>
        /// Returns how many days remain until the alarm next rings, with 0 meaning today.
        /// </summary>
        public static int WhenWillYouRunInt(alarm alarm)
        {
            int i = 0;

            if (alarm.Repeat == "Mon~SUN")
            {
                i = 0;
                while (i < 7)
                {
                    // Today counts only while the alarm time has not passed, and an alarm set for
                    // exactly now still counts. For example, on a Wednesday at 10:00, an 08:00
                    // alarm for Monday and Friday skips day 0, fails on Thursday and returns 2 for
                    // Friday.
                    if (i == 0 && alarm.Time < DateTime.Now.TimeOfDay)
                    {
                        i++;
                        continue;
                    }
                    switch (DateTime.Now.AddDays(i).DayOfWeek)
                    {
                    case DayOfWeek.Sunday:
                        if (alarm.Sun)
                        {
                            return i;
                        }
                        break;
                    case DayOfWeek.Monday:
                        if (alarm.Mon)
                        {
                            return i;
                        }
                        break;
                    case DayOfWeek.Tuesday:
                        if (alarm.Tue)
                        {
                            return i;
                        }
                        break;
                    case DayOfWeek.Wednesday:
                        if (alarm.Wed)
                        {
                            return i;
                        }
                        break;
                    case DayOfWeek.Thursday:
                        if (alarm.Thu)
                        {
                            return i;
                        }
                        break;
                    case DayOfWeek.Friday:
                        if (alarm.Fri)
                        {
                            return i;
                        }
                        break;
                    case DayOfWeek.Saturday:
                        if (alarm.Sat)
                        {
                            return i;
                        }
                        break;
                    default:
                        break;
                    }
                    i++;
                }
            }
            else
            {
                // For a single-date alarm the value is the whole-day difference, negative for a
                // past date.
                i = (DateTime.Parse(alarm.Repeat).Date - DateTime.Now.Date).Days;
            }
            // A repeating alarm with no day flag set runs through the whole loop and returns 7.
            return i;
        }
        /// <summary>
        /// Replaces the whole in-memory list with the contents of the file, so alarms added before
        /// this call and not saved are dropped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public static void Db_Load()
        {
            try
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + XML_FILENAME;
                // The reader is closed before parsing, so an unreadable file does not stay open.
                StreamReader sr = new StreamReader(filepath);
                string text = sr.ReadToEnd();
                sr.Close();
                alarms = XElement.Parse(text);
            }
            catch (FileNotFoundException)
            {
                // Only a missing file starts an empty store. A damaged or locked one throws, so
                // Db_Save cannot overwrite the alarms in it.
                alarms = XElement.Parse(@"<Alarms/>");
            }
        }
        /// <summary>
        /// Appends one Alarm element in the layout that ToAlarm reads back. process() runs first,
        /// so the element stores the values it leaves on the alarm. The new element goes last in
        /// the tree, and nothing reaches disk until Db_Save.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        public static void Alarm_Add(alarm newAlarm)
        {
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
            alarms.Add(el);
        }

        /// <summary>
        /// Removes every element that matches the old alarm, then appends the new one. An edited
        /// alarm therefore moves to the end of the stored order, and all copies of the old alarm
        /// are removed. If nothing matches, the new alarm is still added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        public static void Alarm_Edit(alarm oldVersion, alarm newVersion)
        {
            alarmData.Alarm_Delete(oldVersion);
            alarmData.Alarm_Add(newVersion);

        }

        /// <summary>
        /// An element matches on its Time text, Repeat, the seven day flags, Note and Snooze.
        /// Enable and Music are not compared, so alarms that differ only in those are removed
        /// together. Time is compared as text against TimeStr, the same property Alarm_Add writes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Alarm_Delete(alarm target)
        {

            var matches = from el in alarms.Elements("Alarm")
                          where (string)el.Element("Time") == target.TimeStr &&
                                  (string)el.Element("Repeat") == target.Repeat &&
                                  (bool)el.Element("Sun") == target.Sun &&
                                  (bool)el.Element("Mon") == target.Mon &&
                                  (bool)el.Element("Tue") == target.Tue &&
                                  (bool)el.Element("Wed") == target.Wed &&
                                  (bool)el.Element("Thu") == target.Thu &&
                                  (bool)el.Element("Fri") == target.Fri &&
                                  (bool)el.Element("Sat") == target.Sat &&
                                  (string)el.Element("Note") == target.Note &&
                                  (int)el.Element("Snooze") == target.Snooze
                          select el;
            // A copy is gone over, as removing an element ends a query still running over them.
            foreach (var el in matches.ToList())
                el.Remove();
        }

        /// <summary>
        /// Overwrites alarms.xml with the whole tree as text, in the form that Db_Load parses back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Db_Save()
        {
            string filepath = AppDomain.CurrentDomain.BaseDirectory + XML_FILENAME;
            StreamWriter sw = new StreamWriter(filepath, false);
            sw.Write(alarms);
            sw.Close();
        }


        /// <summary>
        /// Lists up to count enabled alarms in the order they will ring, scanning day by day from
        /// today for at most seven days.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<alarm> Alarm_GetRecentlyAlarms(int count)
        {
            List<alarm> result = new List<alarm>();  //will hold no alarms for the week, do not return null

            // Once every stored alarm is listed no later day can add one, so the scan stops there,
            // or after seven days.
            int alarmCount = alarms.Elements("Alarm").Count();
            alarm newAlarm;

            DateTime date = DateTime.Now;   //set now
            for (int i = 0; i < 7; i++)
            {   //fool proof: set upper limit week
                if (result.Count >= alarmCount)
                {
                    return result;
                }
                date = DateTime.Now.AddDays(i).Date;   //add i day per iteration
                // An alarm belongs to day i if it is enabled and either repeats with that day's
                // flag set, or has a Repeat date equal to midnight of that day. On day 0 only
                // times that have not yet passed qualify. Within a day, elements are sorted by
                // their Time text.
                var matches = from el in alarms.Elements("Alarm")
                              where (bool)el.Element("Enable") &&
                              (((string)el.Element("Repeat") == "Mon~SUN" &&
                              (bool)el.Element(DayKeyAfter(i))) ||
                              ((string)el.Element("Repeat") != "Mon~SUN" &&
                              (DateTime.Parse((string)el.Element("Repeat")) == date)))
                              && TimeSpan.Parse((string)el.Element("Time")) >= (i == 0 ? DateTime.Now.TimeOfDay : TimeSpan.Parse("00:00"))
                              //paremeter 'time=time-now' only shows today's upcomming alarm.
                              orderby (string)el.Element("Time") ascending
                              select el;
                foreach (var el in matches)
                {
                    newAlarm = ToAlarm(el);
                    newAlarm.process();
                    // Contains filters out alarms already in the list. The list is returned as
                    // soon as it holds count entries, so later days are not scanned.
                    if (newAlarm.Enable && !result.Contains(newAlarm))
                    {
                        result.Add(newAlarm);
                    }
                    if (result.Count >= count)
                    {
                        return result;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Takes the first alarm from a one-item search, which is the earliest enabled alarm due
        /// within the next seven days.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static alarm Alarm_GetNextAlarm()
        {
            return Alarm_GetRecentlyAlarms(1)[0]; //what is needed is quite close to recent alarm lolz
        }
        /// <summary>
        /// Returns every stored alarm, enabled or not, ordered by its Time text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<alarm> Alarm_GetAll()
        {
            List<alarm> result = new List<alarm>();  //do not return null
            alarm newAlarm = new alarm();

            try
            {
                var all = from el in alarms.Elements("Alarm")
                          orderby (string)el.Element("Time") ascending
                          select el;

                foreach (XElement el in all)
                {
                    newAlarm = ToAlarm(el);
                    newAlarm.process();
                    result.Add(newAlarm);
                }
            }
            catch
            {
                // If an element fails to convert, the alarms gathered before it are returned and
                // the rest are left out.
                return result;
            }

            return result;
        }
        /// <summary>
        /// Used for testing quickly search speed of program
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DEBUG_OneClickCreateRandomXMLfile(int num)
        {
            // The loop runs num + 1 times because its bound includes num. One alarm object is
            // reused, and on each pass Alarm_Add writes its current values into a new element.
            Random random = new Random();
            alarm alarm = new alarm();
            alarm.Enable = true;
            for (int i = 0; i <= num; i++)
            {
                alarm.Time = TimeSpan.Parse(myDoubleDigitStr(random.Next(0, 24)) + ":" + myDoubleDigitStr(random.Next(0, 60)));

                // Each day flag is drawn with equal odds of true or false.
                alarm.Sun = (random.Next(0, 2) == 0 ? true : false);
                alarm.Mon = (random.Next(0, 2) == 0 ? true : false);
                alarm.Tue = (random.Next(0, 2) == 0 ? true : false);
                alarm.Wed = (random.Next(0, 2) == 0 ? true : false);
                alarm.Thu = (random.Next(0, 2) == 0 ? true : false);
                alarm.Fri = (random.Next(0, 2) == 0 ? true : false);
                alarm.Sat = (random.Next(0, 2) == 0 ? true : false);

                // With no day drawn the alarm is a one-off: process() in Alarm_Add dates "0".
                if (!alarm.Sun && !alarm.Mon && !alarm.Tue && !alarm.Wed && !alarm.Thu && !alarm.Fri && !alarm.Sat)
                {
                    alarm.Repeat = "0";
                }
                else
                {
                    alarm.Repeat = "Mon~SUN";
                }

                alarm.Note = "TESTING!! ALARM. #" + i;
                // Snooze is a multiple of five from 0 to 30.
                alarm.Snooze = random.Next(0, 7) * 5;
                alarm.Music = "";

                alarmData.Alarm_Add(alarm);
            }
            // The file is written once, after all alarms are added, and replaces what was stored
            // there.
            alarmData.Db_Save();
        }
    }
}
