using SuperAlarm;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace ALARM_CLOCK_WPF
{
    /// <summary>
    /// The one dialog AlarmCommand shows for a ringing alarm and for a finished timer. It only hides,
    /// because AlarmCommand shows the same instance again and a closed window cannot be shown.
    /// </summary>
    public partial class Window_Alarm : Window
    {
        alarm alarm;
        Music music;
        DispatcherTimer durationTimer = new DispatcherTimer();

        public Window_Alarm()
        {
            InitializeComponent();
            AlarmCommand.OnAlarming += AlarmCommand_Ring;
            AlarmCommand.OnTimerDone += AlarmCommand_Ring;
            durationTimer.Tick += btn_Stop_Click;
        }

        /// <summary>
        /// The sender is the alarm, or the timer, that rings.
        /// </summary>
        private void AlarmCommand_Ring(object sender, EventArgs e)
        {
            alarm = (alarm)sender;
            label_Time.Text = alarm.TimeStr;
            label_Note.Text = alarm.Note;

            // The alarm's own music first, else every track in random order when so set, else the
            // default one.
            music = new Music();
            if (music.Open(Settings.Music_MusicDirPath + alarm.Music))
                music.Play();
            else if (Settings.RandomPlayAllMusics)
                music.RandomPlayAll();
            else
            {
                music.Open(Settings.Music_DefaultMusicFile);
                music.Play();
            }

            // Ringing ends by itself after Alarm_Duration minutes, as Stop does.
            durationTimer.Interval = TimeSpan.FromMinutes(Settings.Alarm_Duration);
            durationTimer.Start();
        }

        private void EndRinging()
        {
            durationTimer.Stop();
            music.StopNClose();
            Hide();
        }

        private void btn_Snooze_Click(object sender, EventArgs e)
        {
            EndRinging();
            // The snooze rings once, on the date it falls on, which is tomorrow past midnight.
            DateTime snoozeEnd = DateTime.Now + alarm.SnoozeTS;
            alarm.Repeat = snoozeEnd.Date.ToString();
            alarm.Time = snoozeEnd.TimeOfDay;
            AlarmCommand.RunAlarm(alarm);
        }

        private void btn_Stop_Click(object sender, EventArgs e)
        {
            EndRinging();
            AlarmCommand.ContinueNextAlarm();
        }

        /// <summary>
        /// Closing a ringing window from its title bar acts as Stop, and the window stays to be shown
        /// again. A hidden one closes only when the program shuts down.
        /// </summary>
        private void Window_Alarm_Closing(object sender, CancelEventArgs e)
        {
            if (IsVisible)
            {
                e.Cancel = true;
                btn_Stop_Click(sender, e);
            }
        }
    }
}
