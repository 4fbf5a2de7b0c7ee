/*
 * Checks that Settings round-trips through settings.ini and that AdminAutoStart.Main toggles
 * autostart. The assembly attribute runs every test in the assembly one at a time, since the tests
 * share settings.ini, alarms.xml and the static alarmData.
 */
using ALARM_CLOCK_WPF;
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LittleAlarmClock.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreKeptInSettingsIni()
        {
            // With no file every read gives its default, 10 minutes here.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\settings.ini");
            Assert.Equal(10, Settings.Alarm_Duration);

            Settings.Alarm_Duration = 3;
            Settings.RandomPlayAllMusics = true;
            Settings.Music_CustomPath = @"C:\Songs";
            Assert.Equal(3, Settings.Alarm_Duration);
            Assert.True(Settings.RandomPlayAllMusics);
            Assert.Equal(@"C:\Songs\", Settings.Music_CustomPath);

            Settings.Music_CustomPath = "";
            Assert.Equal("", Settings.Music_CustomPath);
        }

        [Fact]
        public void AdminAutoStartFlipsAutoStartup()
        {
            bool before = Settings.IsAutoStartup;
            AdminAutoStart.Main();
            Assert.Equal(!before, Settings.IsAutoStartup);
            // A second call flips it back, leaving autostart as it was.
            AdminAutoStart.Main();
            Assert.Equal(before, Settings.IsAutoStartup);
        }
    }
}
