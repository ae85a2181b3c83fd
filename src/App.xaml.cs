/*
 * Starts the main window, minimized when any command-line argument equals "autostart" exactly; the
 * order of arguments and any other arguments are ignored.
 */
using System.Windows;

namespace EasySync
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool autostart = false;
            for (int i = 0; i != e.Args.Length; ++i)
            {
                // The match is case-sensitive, so "Autostart" would not minimize the window.
                if (e.Args[i] == "autostart")
                { autostart = true; }

            }
            var mainWindow = new MainWindow();
            if (autostart)
            {  mainWindow.WindowState = WindowState.Minimized; }
            mainWindow.Show();
        }
    }
}
