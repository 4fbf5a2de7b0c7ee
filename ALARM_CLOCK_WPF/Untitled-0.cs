using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Media;
using System.Windows;

namespace ALARM_CLOCK_WPF
{
    public class Music : System.Windows.Media.MediaPlayer
    {
        List<string> RandomMusicList = new List<string>();

        public Music()
        {
            Volume = 1;
        }

        /// <summary>
        /// 打开一个文件
        /// </summary>
        /// <param name="musicPath">文件</param>
        public bool Open(string musicPath)
        {
            // Returns false and leaves the current media unchanged when the file is missing.
            if (File.Exists(musicPath))
            {
                base.Open(new Uri(musicPath));
                return true;
            }
            return false;
        }
        /// <summary>
        /// 读取音乐列表
        /// </summary>
        /// <returns></returns>
        public static List<string> LoadMusicList()
        {
            // Only file names are returned. Callers prefix them with Music_MusicDirPath, which
            // always ends in a backslash.
            List<string> files = new List<string>();

            string[] exts = new string[] { "*.mp3", "*.ram", "*.rm", "*.wav", "*.wma", "*.mid" };
            string[] tempFiles;
            foreach (var ext in exts)
            {
                tempFiles = Directory.GetFiles(Settings.Music_MusicDirPath, ext);
                foreach (var file in tempFiles)
                {
                    files.Add(Path.GetFileName(file));
                }
            }

            return files;
        }
        /// <summary>
        /// 随机播放所有音乐.<para>会自动排除默认音乐文件</para>
        /// </summary>
        public void RandomPlayAll()
        {
            MediaEnded += Music_MediaEnded;

            //装入所有音乐文件
            RandomMusicList = LoadMusicList();

            // Default.mp3 is dropped only when another track exists, so a folder holding just that
            // file still plays it.
            if (RandomMusicList.Count > 1)
            {
                //移除默认音乐文件
                RandomMusicList.Remove("Default.mp3");
            }
            //随机播放一首特殊的歌曲
            SPEC_RandProcList();
        }

        private void Music_MediaEnded(object sender, EventArgs e)
        {
            StopNClose();
            if (RandomMusicList.Count > 0)
            {
                //随机播放列表中的歌曲
                var rand = new Random();
                var r = rand.Next(0, RandomMusicList.Count);
                try
                {
                    Open(Settings.Music_MusicDirPath + RandomMusicList[r]);
                    this.Play();
                }
                catch { }


                //移除
                RandomMusicList.RemoveAt(r);
            }
        }
        private void SPEC_RandProcList()
        {
            //随机播放
            if (RandomMusicList.Count == 0)
                return;
            var rand = new Random();
            var r = rand.Next(0, RandomMusicList.Count);
            try
            {
                Open(Settings.Music_MusicDirPath + RandomMusicList[r]);
                this.Play();
            }
            catch { }


            //移除
            RandomMusicList.RemoveAt(r);
        }
        public void StopNClose()
        {
            Stop();
            Close();
        }
    }
    public static class Settings
    {
        static string path = System.AppDomain.CurrentDomain.BaseDirectory + "\\settings.ini";
        public static bool Music_IsFirstTime
        {
            get
            {
                // A value that is not "true" or "false" makes bool.Parse throw.
                return bool.Parse(ZCore.INI.Read(path, "Music", "FirstTime", "true"));
            }
            set
            {
                ZCore.INI.Write(path, "Music", "FirstTime", value.ToString());
            }
        }
        public static string Music_MusicDirPath
        {
            get
            {
                // Falls back to the Music folder beside the program when no custom path is set or
                // the folder is gone.
                string path = Music_CustomPath;
                if (path == "" || !Directory.Exists(path))
                {
                    return System.AppDomain.CurrentDomain.BaseDirectory + "\\Music\\";
                }
                else return path;
            }
        }
        public static string Music_DefaultMusicFile
        {
            get
            {
                return System.AppDomain.CurrentDomain.BaseDirectory + "\\Music\\Default.mp3";
            }
        }
        public static int Alarm_Duration
        {
            get
            {
                // The default is 10. A non-numeric value in the file makes int.Parse throw.
                return int.Parse(ZCore.INI.Read(path, "Alarm", "Timeout", "10"));
            }
            set
            {
                ZCore.INI.Write(path, "Alarm", "Timeout", value.ToString());
            }
        }
        public static bool RandomPlayAllMusics
        {
            get
            {
                // Only the exact text "True", as written by bool.ToString, reads as enabled.
                return ZCore.INI.Read(path, "Music", "RandomPlayAllMusics", bool.FalseString) == bool.TrueString ? true : false;
            }
            set
            {
                ZCore.INI.Write(path, "Music", "RandomPlayAllMusics", value.ToString());
            }
        }
        public static bool IsAutoStartup
        {
            get
            {
                string lnk = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\LittleAlarmClock.lnk";
                // Start-up state is just whether the shortcut exists in the user's Startup folder.
                return File.Exists(lnk);
            }
            set
            {
                string lnk = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\LittleAlarmClock.lnk";
                if (value)
                {
                    ZCore.ZShortcut.Create(lnk, System.AppDomain.CurrentDomain.BaseDirectory + "LittleAlarmClock.exe", ZCore.ZShortcut.WindowStyle.Minimized, "-autorun", "Little Alarm Clock");
                }
                else
                {
                    try
                    {
                        // A failed delete is ignored, so the getter may still report true
                        // afterwards.
                        File.Delete(lnk);
                    }
                    catch { };
                }
            }
        }
        public static string Language
        {
            get
            {
                return ZCore.INI.Read(path, "Language", "Lang", "0");
            }
            set
            {
                ZCore.INI.Write(path, "Language", "Lang", value);
            }
        }

        public static string Music_CustomPath
        {
            get
            {
                string path = ZCore.INI.Read(
                    Settings.path,
                    "Music", "CustomMusicPath", "");
                if (path != "")
                {
                    // A trailing backslash is added so that file names can be appended directly.
                    if (!path.EndsWith(@"\"))
                        path += @"\";
                }
                return path;
            }
            set
            {
                ZCore.INI.Write(
                    Settings.path,
                    "Music", "CustomMusicPath", value);
            }
        }
    }
    /// <summary>
    /// Repeat has two meanings. "1" means weekly on the days whose flags are set. Any other value
    /// is a one-off, and process turns it into a date string.
    /// </summary>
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
                // The time is kept zero-padded as "HH:mm", e.g. 7:05 becomes "07:05". Sorting by
                // this string elsewhere then matches time order.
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
                // Any value other than "1" clears all seven day flags. Setting a day to true sets
                // Repeat back to "1", so the order of assignment decides the result.
                _Repeat = value;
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
                // N minutes become "00:N:00", e.g. 15 becomes a 15-minute TimeSpan. Values of 60
                // or more do not fit this minutes field.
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
                // Only the minutes component is kept, so 1h30m gives a Snooze of 30.
                _Snooze = _SnoozeTS.Minutes;
            }
        }
        void cycleChanged()
        {
            _Repeat = "1";
        }
        /// <summary>
        /// 对过期时间进行处理
        /// </summary>
        public void process()
        {
            if (!Enable)
                return;
            if (Repeat == "1")
                return;
            //测试开始时间是否过期
            try
            {
                // A one-off whose date is past, or is today with the time already gone, is
                // disabled.
                DateTime datetime = DateTime.Parse(Repeat);
                DateTime date = datetime.Date;
                if (date < DateTime.Now.Date)
                {
                    //说明该闹钟全面弃用
                    Enable = false;
                }
                else if (date == DateTime.Now.Date)
                {
                    if (Time <= DateTime.Now.TimeOfDay)
                    {
                        Enable = false;
                    }
                }
            }
            catch
            {
                // A one-off alarm whose Repeat is not a date, such as "0", gets the next date its
                // time can occur. For example, at 14:00 an alarm set for 09:30 gets tomorrow's
                // date, and one set for 16:00 gets today's.
                DateTime dt = DateTime.Now;
                if (_Time <= dt.TimeOfDay)
                {
                    dt = dt.AddDays(1);
                }
                DateTime time = dt.Date;
                _Repeat = time.ToString();
            }
        }
        /// <summary>
        /// 返回一个DateTime对象的闹钟响应时间
        /// </summary>
        /// <returns></returns>
        public DateTime RunTime()
        {
            // Seconds are always 0. The date comes from WhenWillYouRunInt, so a weekly alarm with
            // no day set lands 7 days ahead.
            DateTime time = DateTime.Now;
            time = time.AddDays(AlarmData.WhenWillYouRunInt(this));
            time = new DateTime(time.Year, time.Month, time.Day, Time.Hours, Time.Minutes, 0);
            return time;
        }
    }
    /// <summary>
    /// 闹钟数据库操作类
    /// </summary>
    public class AlarmData
    {
        const string xmlFileName = "alarms.xml";
        XElement xmlRoot = XElement.Parse("<Root></Root>");

        /// <summary>
        /// A missing alarms.xml leaves an empty Root, so the first Db_Save creates the file. A
        /// damaged or locked one throws, so Db_Save cannot overwrite the alarms in it.
        /// </summary>
        public AlarmData()
        {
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
            // Repeat is assigned before the day flags on purpose. A stored true day then forces
            // "1"; if the days came first, a date Repeat would wipe them.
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
            return null;
        }
        string SPEC_DayOfWeekToAbbreviationEN()
        {
            return COMM_DayOfWeek(System.DateTime.Now.DayOfWeek);
        }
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
            int count = 0;
            if (alarm.Repeat == "1")
            {
                for (count = 0; count < 7; count++)
                {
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
                // One-off alarms give the whole-day difference, which is negative for a past date.
                // Repeat must already be a date here, or DateTime.Parse throws.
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
            // The alarm is normalised before storing, so a one-off alarm is saved with a concrete
            // date rather than "0".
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
            xmlRoot.Add(el);
        }

        /// <summary>
        /// 编辑闹钟
        /// </summary>
        /// <param name="oldVersion"></param>
        /// <param name="newVersion"></param>
        public void Alarm_Edit(Alarm oldVersion, Alarm newVersion)
        {
            // An edit is a delete followed by an add, so the edited alarm moves to the end of the
            // XML.
            Alarm_Delete(oldVersion);
            Alarm_Add(newVersion);
        }
        public void Alarm_Delete(Alarm target)
        {
            // Matching uses every stored field except Enable and Music, and all identical entries
            // are removed together.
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
            // The file is overwritten as a whole; nothing reaches disk until this runs.
            StreamWriter sw = new StreamWriter(xmlPath, false);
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
            for (int i = 0; i < 7; i++)
            {
                if (ret.Count >= All_Count)
                    return ret;
                DateTime date = DateTime.Now;
                date = date.AddDays(i);
                date = date.Date;
                // On day 0 only times not yet passed count; later days accept any time. Ordering
                // by the padded "HH:mm" string gives chronological order within a day.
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
                    // process may disable a one-off alarm that has just expired, so Enable is
                    // checked again after it.
                    newAlarm.process();
                    // Contains compares the structs field by field, so exact duplicates are listed
                    // once.
                    if (newAlarm.Enable && !ret.Contains(newAlarm))
                    {
                        ret.Add(newAlarm);
                    }
                    if (ret.Count >= count)
                        return ret;
                }
            }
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
            // If no alarm is found within the scan, the list is empty and indexing it throws.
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
            // A malformed entry stops the read; the alarms parsed before it are still returned.
            try
            {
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
            Alarm alarm = new Alarm();
            alarm.Enable = true;
            // The loop creates num + 1 alarms because the bound is inclusive.
            for (int i = 0; i <= num; i++)
            {
                alarm.Time = TimeSpan.Parse(ZCore.ZString.FillZero(rand.Next(0, 24), 2) + ":" + ZCore.ZString.FillZero(rand.Next(0, 60), 2));
                alarm.Sun = rand.Next(0, 2) == 0 ? true : false;
                alarm.Mon = rand.Next(0, 2) == 0 ? true : false;
                alarm.Tue = rand.Next(0, 2) == 0 ? true : false;
                alarm.Wed = rand.Next(0, 2) == 0 ? true : false;
                alarm.Thu = rand.Next(0, 2) == 0 ? true : false;
                alarm.Fri = rand.Next(0, 2) == 0 ? true : false;
                alarm.Sat = rand.Next(0, 2) == 0 ? true : false;
                // When no day was drawn the alarm becomes a one-off. "0" is later turned into a
                // date by process inside Alarm_Add.
                if (!alarm.Sun && !alarm.Mon && !alarm.Tue && !alarm.Wed && !alarm.Thu && !alarm.Fri && !alarm.Sat)
                {
                    alarm.Repeat = "0";
                }
                else
                    alarm.Repeat = "1";
                alarm.Note = "diaobao " + i;
                // Snooze is one of 0, 5, ... 30 minutes.
                alarm.Snooze = rand.Next(0, 7) * 5;
                alarm.Music = "";
                Alarm_Add(alarm);
            }
            Db_Save();
        }
    }
}
