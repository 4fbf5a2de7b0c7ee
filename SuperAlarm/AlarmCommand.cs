/*
 * Schedules one alarm at a time by polling the clock every second with a dispatcher timer. Once
 * the target time has passed, it raises OnAlarming and shows a shared modal alarm window. Both
 * RunAlarm overloads store the chosen alarm in shared static state and restart the same timer.
 * TimerDone and ContinueNextAlarm only raise their events, and TimerDone also shows the window.
 */
using ALARM_CLOCK_WPF;
using System;
using System.Windows.Threading;

namespace SuperAlarm
{
    public static class AlarmCommand
    {
        private static DispatcherTimer checkTimer = new DispatcherTimer();
        private static alarm alarm;
        private static DateTime alarmRunTime;
        public static event EventHandler OnAlarming;
        private static void AlarmCommand_OnAlarming(Object sender, EventArgs e)
        {
            // Subscribers receive the current alarm as the sender, not the object that the tick
            // passed in.
            if(OnAlarming != null) { OnAlarming(alarm, e); }
            Jump_Alarm_Window();
        }

        /// <summary>
        /// The same window instance is reused for every alarm, and any exception from ShowDialog is
        /// swallowed.
        /// </summary>
        static Window_Alarm dialog = new Window_Alarm();
        private static void Jump_Alarm_Window()
        {
            try
            {
                dialog.ShowDialog();
            }
            catch
            {
                
            }
            
        }

        public static event EventHandler OnContinueNextAlarm;
        public static void ContinueNextAlarm()
        {
            if (OnContinueNextAlarm != null) { OnContinueNextAlarm(new Object(), new EventArgs()); }
        }

        public static event EventHandler OnTimerDone;
        public static void TimerDone(alarm timer)
        {
            if (OnTimerDone != null) { OnTimerDone(timer, new EventArgs()); }
            Jump_Alarm_Window();
        }

        private static void RunAlarm_BaseCode()
        {
            alarmRunTime = alarm.RunTime();
            checkTimer.Interval = TimeSpan.FromSeconds(1);
            // Removing the handler before adding it keeps exactly one subscription when RunAlarm
            // is called repeatedly.
            checkTimer.Tick -= checkTimer_Tick;
            checkTimer.Tick += checkTimer_Tick;
            checkTimer.Start();
            // Checks at once, so an alarm whose time has already passed rings without waiting for
            // the first one-second tick.
            checkTimer_Tick(new Object(), new EventArgs());
        }

        public static void RunAlarm()
        {
            try
            {
                // Any exception from loading the alarm or starting the timer is ignored.
                alarm = alarmData.Alarm_GetNextAlarm();
                RunAlarm_BaseCode();
            }
            catch 
            {
                
            }
        }

        public static void RunAlarm(alarm snoozeAlarm)
        {
            // Overwrites the shared alarm, so the snoozed alarm replaces whatever was scheduled
            // before.
            alarm = snoozeAlarm;
            RunAlarm_BaseCode();
        }

        static DateTime TimeNow;
        private static void checkTimer_Tick(Object sender, EventArgs e)
        {
            TimeNow = DateTime.Now;
            // Fires at the first tick at or after the alarm minute, so a minute with no tick, as
            // after sleep, rings late rather than never.
            if (TimeNow >= alarmRunTime)
            {
                // Stopped before notifying, because ShowDialog blocks until closed and later ticks
                // would otherwise match again.
                checkTimer.Stop();
                AlarmCommand_OnAlarming(new Object(), new EventArgs());
            }
        }
    }
}
