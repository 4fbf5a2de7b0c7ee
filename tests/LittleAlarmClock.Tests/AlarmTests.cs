/*
 * Tests the alarm store, both the static alarmData and the AlarmData instance, and how the next
 * alarm is chosen. Each test class resets the shared state in its constructor, which xUnit runs
 * before every test: alarms.xml is deleted and alarmData reloaded, so the store starts empty. The
 * helpers build alarms relative to today, so the expected dates hold on whatever day the tests
 * run.
 */
using ALARM_CLOCK_WPF;
using SuperAlarm;
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace LittleAlarmClock.Tests
{
    public class AlarmStorageTests
    {
        // Built as alarmData and AlarmData build them: under the test runner BaseDirectory has no
        // trailing separator, so the two are different files here.
        internal static readonly string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "alarms.xml";
        static readonly string twinXmlPath = AppDomain.CurrentDomain.BaseDirectory + "\\alarms.xml";

        public AlarmStorageTests()
        {
            File.Delete(xmlPath);
            alarmData.Db_Load();
        }

        internal static alarm Weekly(DayOfWeek day, string time)
        {
            object weekly = new alarm { Enable = true, TimeStr = time, Snooze = 5 };
            // The property is found by the day's first three letters, so Wednesday sets Wed.
            typeof(alarm).GetProperty(day.ToString().Substring(0, 3)).SetValue(weekly, true);
            return (alarm)weekly;
        }

        internal static alarm OneOff(int daysAhead, string time)
        {
            // Repeat holds the date string of the day the alarm rings, daysAhead days from today.
            return new alarm { Enable = true, TimeStr = time, Repeat = DateTime.Today.AddDays(daysAhead).ToString(), Note = "once" };
        }

        [Fact]
        public void AlarmsAreSavedReloadedInTimeOrderAndEdited()
        {
            alarm weekly = Weekly(DayOfWeek.Wednesday, "07:30");
            weekly.Note = "work";
            weekly.Music = "song.mp3";
            alarmData.Alarm_Add(weekly);
            alarmData.Alarm_Add(OneOff(3, "06:15"));
            alarmData.Db_Save();
            alarmData.Db_Load();

            var all = alarmData.Alarm_GetAll();
            // Alarms come back ordered by time, not in the order they were added.
            Assert.Equal(new[] { "06:15", "07:30" }, all.ConvertAll(a => a.TimeStr));
            Assert.Equal(DateTime.Today.AddDays(3), DateTime.Parse(all[0].Repeat));
            Assert.Equal(weekly, all[1]);
            // After the reload the weekly alarm keeps its Wednesday flag, while its Repeat reads
            // "Mon~SUN".
            Assert.True(all[1].Wed && !all[1].Mon && all[1].Repeat == "Mon~SUN");

            alarm edited = weekly;
            edited.Note = "gym";
            // Edit replaces the stored alarm equal to the first argument with the second, so the
            // count stays two.
            alarmData.Alarm_Edit(weekly, edited);
            all = alarmData.Alarm_GetAll();
            Assert.Equal(2, all.Count);
            Assert.Equal("gym", all[1].Note);
        }

        [Fact]
        public void DeleteRemovesAllEqualAlarms()
        {
            alarm twin = OneOff(1, "08:00");
            alarmData.Alarm_Add(twin);
            alarmData.Alarm_Add(twin);
            alarmData.Alarm_Add(OneOff(1, "09:00"));
            alarmData.Alarm_Add(twin);
            // One call removes all three copies, not just the first.
            alarmData.Alarm_Delete(twin);
            Assert.Equal("09:00", Assert.Single(alarmData.Alarm_GetAll()).TimeStr);
        }

        [Fact]
        public void ADamagedAlarmsXmlThrowsAndIsNotKeptOpen()
        {
            File.WriteAllText(xmlPath, "<Alarms><Alarm>");
            // A truncated file makes the load throw XmlException.
            Assert.Throws<XmlException>(() => alarmData.Db_Load());
            File.WriteAllText(twinXmlPath, "<Root>");
            Assert.Throws<XmlException>(() => new AlarmData());
            // Both readers were closed, so the files can be written again.
            File.WriteAllText(xmlPath, "<Alarms/>");
            File.WriteAllText(twinXmlPath, "<Root/>");
        }

        [Fact]
        public void DebugFillFileStoresNumPlusOneAlarms()
        {
            // Asking for 4 stores 5 alarms, one more than the number given.
            alarmData.DEBUG_OneClickCreateRandomXMLfile(4);
            alarmData.Db_Load();
            Assert.Equal(5, alarmData.Alarm_GetAll().Count);
        }

        [Fact]
        public void TwinAlarmDataAddsSavesReloadsAndDeletes()
        {
            // The instance reads its file when it is constructed, so the file is deleted first to
            // start empty.
            File.Delete(twinXmlPath);
            Alarm twin = new Alarm { Enable = true, TimeStr = "08:00", Repeat = "0", Note = "twin" };
            AlarmData data = new AlarmData();
            data.Alarm_Add(twin);
            data.Alarm_Add(twin);
            data.Alarm_Add(new Alarm { Enable = true, TimeStr = "09:00", Repeat = DateTime.Today.AddDays(2).ToString() });
            data.Db_Save();

            data = new AlarmData();
            var all = data.Alarm_GetAll();
            Assert.Equal(3, all.Count);
            // all[0] is one of the two equal 08:00 alarms; deleting it removes both and leaves
            // 09:00.
            data.Alarm_Delete(all[0]);
            data.Db_Save();
            Assert.Equal("09:00", Assert.Single(new AlarmData().Alarm_GetAll()).TimeStr);
            Assert.Equal("09:00", data.Alarm_GetNextAlarm().TimeStr);
        }
    }

    public class NextAlarmTests
    {
        public NextAlarmTests()
        {
            File.Delete(AlarmStorageTests.xmlPath);
            alarmData.Db_Load();
        }

        [Fact]
        public void RunTimeIsTheDateTheAlarmRingsOn()
        {
            DateTime inTwoDays = DateTime.Today.AddDays(2);
            // A weekly alarm for the weekday two days ahead rings on that day, at 12:00:00.
            Assert.Equal(inTwoDays.AddHours(12), AlarmStorageTests.Weekly(inTwoDays.DayOfWeek, "12:00").RunTime());
            Assert.Equal(DateTime.Today.AddDays(3).AddHours(6), AlarmStorageTests.OneOff(3, "06:00").RunTime());
        }

        [Fact]
        public void NextAlarmIsTheEarliestEnabledOne()
        {
            alarmData.Alarm_Add(AlarmStorageTests.Weekly(DateTime.Today.AddDays(4).DayOfWeek, "05:00"));
            Assert.Equal(DateTime.Today.AddDays(4).AddHours(5), alarmData.Alarm_GetNextAlarm().RunTime());

            alarm disabled = AlarmStorageTests.OneOff(1, "07:00");
            disabled.Enable = false;
            alarmData.Alarm_Add(disabled);
            alarmData.Alarm_Add(AlarmStorageTests.OneOff(1, "09:00"));
            alarmData.Alarm_Add(AlarmStorageTests.OneOff(1, "08:00"));

            // The disabled 07:00 alarm is skipped, and 08:00 wins over 09:00 though it was added
            // later.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(8), alarmData.Alarm_GetNextAlarm().RunTime());
            // The three soonest enabled alarms come in ringing order: both of tomorrow's, then the
            // weekly one in four days.
            Assert.Equal(new[] { "08:00", "09:00", "05:00" }, alarmData.Alarm_GetRecentlyAlarms(3).ConvertAll(a => a.TimeStr));
        }

        [Fact]
        public void ProcessDatesANewOneOffAndDisablesAnExpiredOne()
        {
            alarm midnight = new alarm { Enable = true, TimeStr = "00:00", Repeat = "0" };
            midnight.process();
            Assert.True(midnight.Enable);
            // A fresh one-off with Repeat "0" at 00:00 stays enabled and is dated tomorrow, as
            // 00:00 has always passed today.
            Assert.Equal(DateTime.Today.AddDays(1), DateTime.Parse(midnight.Repeat));

            alarm expired = AlarmStorageTests.OneOff(-1, "23:59");
            expired.process();
            Assert.False(expired.Enable);
        }
    }
}
