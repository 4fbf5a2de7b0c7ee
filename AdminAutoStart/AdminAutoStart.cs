/*
 * Toggles the stored auto-startup setting once at program start, then exits.
 */
namespace ALARM_CLOCK_WPF
{
    class AdminAutoStart
    {
        public static void Main()
        {
            string[] cmdLineArgs = System.Environment.GetCommandLineArgs();

            if (cmdLineArgs.Length > 0)
            {
                // Negation means two consecutive runs restore the original setting.
                Settings.IsAutoStartup = !Settings.IsAutoStartup;
            }
        }
    }
}
