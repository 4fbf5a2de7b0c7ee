using SuperAlarm;
using System;
using System.Windows;

namespace ALARM_CLOCK_WPF
{
    /// <summary>
    /// Runs with no window: loads alarms.xml and arms the next alarm, again after each one ends.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            alarmData.Db_Load();
            AlarmCommand.OnContinueNextAlarm += AlarmCommand_OnContinueNextAlarm;
            AlarmCommand.RunAlarm();
        }

        private void AlarmCommand_OnContinueNextAlarm(object sender, EventArgs e)
        {
            AlarmCommand.RunAlarm();
        }
    }
}
